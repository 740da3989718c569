/*
 * Base for one customization thumbnail that draws its own frame, equip mark and lock badge from
 * save data and from release rules supplied by subclasses. Start draws once with nothing selected,
 * then redraws whenever StreamUpdate emits the selected item, so StreamUpdate must be assigned
 * before Start runs. AddImage lets subclasses stack sprites centred in the thumbnail and shifted
 * by Offset.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Ad;
using UnityGame.Core;
using UnityGame.Utility;

/// <summary>
/// カスタマイズ項目.
/// </summary>
namespace UnityGame.App.Presenter
{
	public abstract class CustomizeItem : MonoBehaviour
	{
		[SerializeField]
		private GameObject _ObjectFrame;

		[SerializeField]
		private Transform _Thumbnail;

		[SerializeField]
		private GameObject _ObjectEquip;

		[SerializeField]
		private GameObject _ObjectLock;

		[SerializeField]
		private Image _ImageLock;

		[SerializeField]
		private Text _TextLock;

		[SerializeField]
		private Sprite _SpriteLockCoin;

		[SerializeField]
		private Sprite _SpriteLockVideo;

		[SerializeField]
		private Sprite _SpriteLockKey;

		[SerializeField]
		private Sprite _SpriteFrameDefault;

		[SerializeField]
		private Sprite _SpriteFrameOrange;

		[SerializeField]
		private Color _ColorLockDefault = Color.white;

		[SerializeField]
		private Color _ColorLockVideo = Color.white;

		[SerializeField]
		private GameObject _ObjectBadge;

		public float Scaling { get; set; }
		public Vector2 Offset { get; set; }
		public IObservable<CustomizeItem> StreamUpdate { get; set; }

		protected virtual void Start()
		{
			var save = SaveManager.Instance.Game;
			// Every redraw first resets frame, equip mark and lock, then stops at the first state
			// that applies: equipped, free, or already unlocked; only locked items reach the lock
			// badge code.
			UnityAction<CustomizeItem> refresh = selected =>
			{
				_ObjectFrame.SetActive(selected == this);
				_ObjectEquip.SetActive(false);
				_ObjectLock.SetActive(false);
				_ObjectFrame.GetImage().sprite = _SpriteFrameDefault;
				if (IsEquipped())
				{
					_ObjectEquip.SetActive(true);
					return;
				}

				//無料品はここで抜ける
				if (GetReleaseData().Type == ReleaseData.ReleaseType.Free)
				{
					return;
				}

				//アンロック済み
				if (save.ReleaseIds.Any(x => x.Category == GetCategory() && x.Id == GetNo()))
				{
					return;
				}

				_ObjectLock.SetActive(true);
				_ImageLock.gameObject.SetActive(true);
				_ObjectBadge.SetActive(false);
				_TextLock.text = string.Format("{0}", GetReleaseData().Amount);
				_TextLock.color = _ColorLockDefault;
				switch (GetReleaseData().Type)
				{
					case ReleaseData.ReleaseType.Coin:
						_ImageLock.sprite = _SpriteLockCoin;
						break;
					case ReleaseData.ReleaseType.Purchase:
						//アンロックできない
						_ImageLock.gameObject.SetActive(false);

						// Store prices may not be known yet, so the label shows "---" now and, on
						// the first frame after the IAP listener finishes initializing, is
						// replaced by the localized price if the product exists.
						this.UpdateAsObservable().Where(_ => CodelessIAPStoreListener.initializationComplete).Take(1).Subscribe(_ =>
						{
							var product = CodelessIAPStoreListener.Instance.GetProduct(GetReleaseData().ProductId);
							if (product != null)
							{
								_TextLock.text = product.metadata.localizedPriceString;
							}
						});
						_TextLock.text = "---";
						break;
					case ReleaseData.ReleaseType.Video:
						_ImageLock.sprite = _SpriteLockVideo;
						_TextLock.color = _ColorLockVideo;
						_ObjectBadge.SetActive(true);
						_ObjectFrame.SetActive(true);
						_ImageLock.transform.SetScale(1, 1, 1);

						// Remaining views are the required Amount minus videos already recorded
						// for this category and number; with Amount 3 and one recorded view the
						// label reads 2, and with no record the count defaults to 0.
						var count = save.VideoCount
							.Where(x => x.Category == GetCategory() && x.Id == GetNo())
							.Select(x => x.Count).DefaultIfEmpty(0).FirstOrDefault();
						_TextLock.text = string.Format("{0}", GetReleaseData().Amount - count);
						if (selected != this)
						{
							// Unselected video items get the orange frame; the selected one keeps
							// the default sprite set at the start of the redraw.
							_ObjectFrame.GetImage().sprite = _SpriteFrameOrange;
						}
						break;
					case ReleaseData.ReleaseType.RankingBattleFirst:
						_ImageLock.sprite = _SpriteLockKey;
						_TextLock.text = TextData.Get("Unlock4");
						// {m} is the first rank count from the battle log minus the first rank
						// count from local battles, and {n} is the required Amount.
						_TextLock.text = _TextLock.text.Replace("{m}", string.Format("{0}",save.BattleLog.RankCount[0] - save.LocalBattle.RankCount[0]));
						_TextLock.text = _TextLock.text.Replace("{n}", string.Format("{0}",GetReleaseData().Amount));
						break;
				}
				_ImageLock.SetNativeSize();
			};
			refresh(null);
			StreamUpdate.Subscribe(x =>
			{
				refresh(x);
			});
		}

		protected GameObject AddImage(Sprite sprite)
		{
			var go = new GameObject(sprite != null ? sprite.name : "dummy");
			go.transform.SetParent(_Thumbnail, true);
			var image = go.AddComponent<Image>();
			image.sprite = sprite;
			image.SetNativeSize();
			// A null sprite yields a disabled Image on an object named dummy, so the caller still
			// gets a placed GameObject.
			image.enabled = sprite;
			var rectTransform = go.GetRectTransform();
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.anchoredPosition3D = Vector3.zero;
			// Anchored at the thumbnail centre, then moved by Offset.
			rectTransform.anchoredPosition += Offset;
			rectTransform.localScale = Vector3.one;
			return go;
		}

		protected abstract bool IsEquipped();
		protected abstract ReleaseData GetReleaseData();

		protected abstract ReleaseId.CategoryId GetCategory();
		protected abstract int GetNo();
	}
}
