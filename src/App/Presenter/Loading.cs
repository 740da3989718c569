/*
 * Spins a background while an ILoading source reports loading: each frame it rotates by Speed
 * degrees per second while the flag is set and matches its active state to the flag. Without an
 * ILoading source the initial active state stays.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Network;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// ローディング.
	/// </summary>
	public class Loading : MonoBehaviour
	{
		[SerializeField]
		private GameObject _StreamObject;
		[SerializeField]
		private GameObject _Bg;
		[SerializeField]
		private float _Speed = -300;

		private void Start()
		{
			var active = _Bg.activeSelf;
			this.UpdateAsObservable().Where(_ => active).Subscribe(_ =>
			{
				_Bg.transform.Rotate(new Vector3(0, 0, _Speed * Time.deltaTime));
			});
			this.UpdateAsObservable().Where(_ => active != _Bg.activeSelf).Subscribe(_ =>
			{
				_Bg.SetActive(active);
			});

			var loading = _StreamObject.GetComponent<ILoading>();
			if (loading == null)
			{
				return;
			}
			loading.OnStreamLoading().Subscribe(x => { active = x; });
		}
	}
}
