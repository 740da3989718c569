using UnityEngine;

namespace UnityGame.App.Action.Presenter
{
	/// <summary>
	/// プレイヤー情報: the vitality gauge over a player. The bar is scaled along x, so its pivot
	/// sits at its left end.
	/// </summary>
	public class PlayerInfo : MonoBehaviour
	{
		// ゲージ
		[SerializeField]
		private Transform _Gauge = null;

		/// <summary>
		/// 残りの割合(0..1、範囲外は丸める)
		/// </summary>
		public void SetValue(float ratio)
		{
			_Gauge.localScale = new Vector3(Mathf.Clamp01(ratio), 1.0f, 1.0f);
		}
	}
}
