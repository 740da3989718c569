/*
 * Customization screen. Picking a part rebuilds the avatar preview from a copy of the saved
 * avatar. Choosing a tab shows only that tab's content, and picking a different stamp loads its
 * preview from Resources. Close returns to Top. On start it fades in from black unless a fade is
 * already running, and it hides the banner ad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Data;
using SceneManager = UnityGame.App.Manager.SceneManager;
using UnityGame.Core;
using Avatar = UnityGame.App.Presenter.Avatar;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Customize
	/// </summary>
	public class Customize : Base
	{
		[Serializable]
		private class Content
		{
			public Button Tab;
			public GameObject Root;
			public Sprite SpriteOn;
			public Sprite SpriteOff;
		}

		[SerializeField]
		private DataAvatar _DataAvatar;
		[SerializeField]
		private DataStamp _DataStamp;
		[SerializeField]
		private Button _BtnClose;
		[SerializeField]
		private List<Content> _TabContent;
		[SerializeField]
		private GameObject _Avatar;
		[SerializeField]
		private Image _ImageStamp;


		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			Avatar avatar = new Avatar(_DataAvatar, _Avatar.transform, 0.8f, null);

			// アバター再構築
			AvatarData avatarData = new AvatarData(SaveManager.Instance.Game.Avatar);
			GetComponentsInChildren<AvatarPresenter>().ToList().ForEach(x =>
			{
				x.OnSelected().Subscribe(no =>
				{
					// Only the local copy's Ids change here; the part enum value is the index into
					// Ids.
					avatarData.Ids[(int)x.AvatarParts] = no;
					avatar.Load(avatarData, false);
				});
			});
			avatar.Load(SaveManager.Instance.Game.Avatar, false);

			// CLOSE
			_BtnClose.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1d)).Subscribe(_ => {
				SceneManager.Instance.Change("Top", false, null, 0.25f);
				PlaySe();
			});

			// TAB
			UnityEngine.Events.UnityAction<Content> updateTab = x => {
				_TabContent.ForEach(y =>
				{
					y.Root.SetActive(false);
					y.Tab.interactable = true;
					y.Tab.GetComponent<Image>().sprite = y.SpriteOff;
				});
				x.Root.SetActive(true);
				x.Tab.interactable = false;
				x.Tab.GetComponent<Image>().sprite = x.SpriteOn;

				// スタンプ or アバター用
				bool stamp = _TabContent.IndexOf(x) == _TabContent.Count - 1;
				_Avatar.transform.parent.gameObject.SetActive(!stamp);
				_ImageStamp.transform.parent.gameObject.SetActive(stamp);
			};
			_TabContent.ForEach(x =>
			{
				x.Tab.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1d)).Do(_ => {
					PlaySe();
				}).Subscribe(_ => updateTab(x));
			});
			Observable.ReturnUnit().DelayFrame(1).Subscribe(_ => updateTab(_TabContent[0]));

			// Stamp
			int prevNo = -1;
			GetComponentInChildren<StampPresenter>().OnSelected().Where(no => no != prevNo).Subscribe(no =>
			{
				prevNo = no;

				StampData data = _DataStamp.StampData.Where(x => x.No == no).FirstOrDefault();
				if (data != null)
				{
					// Removes the previous stamp's extra prefab before the new one is added.
					foreach (Transform child in _ImageStamp.transform) { Destroy(child.gameObject); }

					// Expects a prefab at Stamp/No with a PrefabAvatar. Its Data sprite fills the
					// image and its optional Prefab is placed under the image.
					GameObject prefab = Resources.Load<GameObject>(string.Format("Stamp/{0}", data.No));
					PrefabAvatar prefabAvatar = prefab.GetComponent<PrefabAvatar>();
					_ImageStamp.sprite = prefabAvatar.Data;
					if (prefabAvatar.Prefab) {
						Instantiate(prefabAvatar.Prefab, _ImageStamp.transform);
					}
					PlaySe();
				}
			});

			// フェードアウト実行注意
			if (FadeManager.Instance && !FadeManager.Instance.IsTransition) {
				FadeManager.Instance.BlackIn(0.5f, null);
			}
			Ad.AdBanner.Hide();
		}
	}
}
