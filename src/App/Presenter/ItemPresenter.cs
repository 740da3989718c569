/*
 * Shared base for item lists where the player selects, unlocks and equips entries. Create
 * instantiates list rows, UpdateDecideButton paints the decide button from an entry's release rule
 * and the save data, and CheckRelease carries out the unlock for that rule, recording it in the
 * save before calling the decide callback. Subclasses supply the category that keys every unlock
 * record and publish selections through the lazily created select subject.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityGame.Ad;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	public abstract class ItemPresenter : MonoBehaviour
	{
		[SerializeField]
		protected Transform _Parent;

		[SerializeField]
		private GameObject _PrefabItem;

		[SerializeField]
		protected Button _Decide;

		[SerializeField]
		private Sprites _Sprites;

		[SerializeField]
		protected ScrollType _ScrollType;

		protected Subject<int> _StreamSelect;

		#region Function

		protected enum ScrollType
		{
			Vertical,
			Horizontal
		}

		[Serializable]
		private class Sprites
		{
			public Sprite Default;
			public Sprite Selected;
			public Sprite Purchase;
			public Sprite Video;
			public Sprite Long;
		}

		protected T Create<T>()
		{
			var go = Instantiate(_PrefabItem, _Parent);
			if (_ScrollType == ScrollType.Horizontal)
			{
				// In horizontal lists the new row moves to just before the last existing child:
				// with children A, B, C and new D the count is 4, so D goes to index 2, giving A,
				// B, D, C.
				go.transform.SetSiblingIndex(_Parent.childCount - 2);
			}
			return go.GetComponent<T>();
		}

		protected void UpdateDecideButton(ReleaseData data, int no, int selectedNo)
		{
			var save = SaveManager.Instance.Game;

			var image = _Decide.gameObject.GetImage();
			var text = _Decide.transform.Find("Text").GetComponent<Text>();
			var textCoin = _Decide.transform.Find("Coin").gameObject;

			_Decide.gameObject.SetActive(true);
			textCoin.SetActive(false);
			image.sprite = _Sprites.Default;

			// 無料、もしくはアンロック済み
			if (data == null || data.Type == ReleaseData.ReleaseType.Free ||
				save.ReleaseIds.Any(x => x.Category == GetCategory() && x.Id == no))
			{
				_Decide.interactable = true;
				_Decide.enabled = no != selectedNo;
				text.text = no == selectedNo ? TextData.Get("Skin2") : GetEnableText();
				image.sprite = no == selectedNo ? _Sprites.Selected : _Sprites.Default;
			}

			// 未解放
			else
			{
				_Decide.enabled = true;
				image.sprite = _Sprites.Default;
				switch (data.Type)
				{
					case ReleaseData.ReleaseType.Coin:
						// Coin unlocks are pressable only when the balance covers the price, so 80
						// coins against an Amount of 100 leaves the button non-interactable.
						_Decide.interactable = SaveManager.Instance.Coin >= data.Amount;
						textCoin.SetActive(true);
						text.text = string.Format("{0}", data.Amount);
						break;
					case ReleaseData.ReleaseType.LocalBattle:
						_Decide.interactable = save.LocalBattle.Count >= data.Amount;
						text.text = TextData.Get("Unlock1");
						text.text = text.text.Replace("{m}", string.Format("{0}", save.LocalBattle.Count));
						text.text = text.text.Replace("{n}", string.Format("{0}", data.Amount));
						image.sprite = _Sprites.Long;
						break;
					case ReleaseData.ReleaseType.RankBattle:
						// Ranked battles: the total minus the local count.
						var rankCount = save.BattleLog.Count - save.LocalBattle.Count;
						_Decide.interactable = rankCount >= data.Amount;
						text.text = TextData.Get("Unlock2");
						// Progress text fills {m} with the current count and {n} with the
						// requirement, e.g. 5 ranked battles of 10 required.
						text.text = text.text.Replace("{m}", string.Format("{0}", rankCount));
						text.text = text.text.Replace("{n}", string.Format("{0}", data.Amount));
						image.sprite = _Sprites.Long;
						break;
					case ReleaseData.ReleaseType.RankingBattleFirst:
						var count = save.BattleLog.RankCount[0] - save.LocalBattle.RankCount[0];
						_Decide.interactable = count >= data.Amount;
						text.text = TextData.Get("Unlock3");
						text.text = text.text.Replace("{m}", string.Format("{0}", save.BattleLog.RankCount[0] - save.LocalBattle.RankCount[0]));
						text.text = text.text.Replace("{n}", string.Format("{0}", data.Amount));
						image.sprite = _Sprites.Long;
						break;
					case ReleaseData.ReleaseType.Purchase:
						image.sprite = _Sprites.Purchase;
						// Purchases stay non-interactable with an empty label until the IAP
						// listener has initialized; if the product is missing, the label keeps
						// whatever text it already had.
						if (CodelessIAPStoreListener.initializationComplete)
						{
							var product = CodelessIAPStoreListener.Instance.GetProduct(data.ProductId);
							if (product != null)
							{
								text.text = product.metadata.localizedPriceString;
							}
							_Decide.interactable = true;
						}
						else
						{
							text.text = string.Empty;
							_Decide.interactable = false;
						}
						break;
					case ReleaseData.ReleaseType.Video:
						image.sprite = _Sprites.Video;
						text.text = string.Empty;
						_Decide.interactable = true;
						break;
				}
			}
			image.SetNativeSize();
		}

		protected virtual string GetEnableText()
		{
			return TextData.Get("Skin1");
		}

		/// <summary>
		/// Entries with no rule or an existing unlock go straight to decide; otherwise the rule's
		/// condition is checked and, on success, the unlock is saved before decide runs. When a
		/// condition fails nothing else happens, and the finally block plays the decide sound in
		/// every case, exceptions included.
		/// </summary>
		protected void CheckRelease(ReleaseData release, int no, UnityAction decide, UnityAction refresh)
		{
			try
			{
				var save = SaveManager.Instance.Game;
				UnityAction releaseItem = () =>
				{
					save.ReleaseIds.Add(new ReleaseId() {Id = no, Category = GetCategory()});
					SaveManager.Instance.Save();
					decide?.Invoke();
				};

				// Freeは解禁不要
				if (release == null || save.ReleaseIds.Any(x => x.Category == GetCategory() && x.Id == no))
				{
					decide?.Invoke();
					return;
				}

				switch (release.Type)
				{
					case ReleaseData.ReleaseType.Free:
						decide?.Invoke();
						break;
					case ReleaseData.ReleaseType.Coin:
						if (SaveManager.Instance.Coin >= release.Amount)
						{
							// The deduction happens before releaseItem, so its Save call runs
							// after the balance is lowered.
							SaveManager.Instance.Coin -= release.Amount;
							releaseItem();
						}
						break;
					case ReleaseData.ReleaseType.Purchase:
						Purchase(release.ProductId, () => { releaseItem(); });
						break;
					case ReleaseData.ReleaseType.LocalBattle:
						if (save.LocalBattle.Count >= release.Amount)
						{
							releaseItem();
						}
						break;
					case ReleaseData.ReleaseType.RankBattle:
						if (save.BattleLog.Count - save.LocalBattle.Count >= release.Amount)
						{
							releaseItem();
						}
						break;
					case ReleaseData.ReleaseType.RankingBattleFirst:
						if (save.BattleLog.RankCount[0] - save.LocalBattle.RankCount[0] >= release.Amount)
						{
							releaseItem();
						}
						break;
					case ReleaseData.ReleaseType.Video:
						AdVideo.Show(new UnityAction(() =>
						{
							// Multi-view unlocks count completed videos per category and number:
							// with Amount 3, the first two views only save the count and call
							// refresh, and the third removes the counter and unlocks.
							if (release.Amount > 1)
							{
								var count = save.VideoCount.FirstOrDefault(x => x.Id == no && x.Category == GetCategory());
								if (count == null)
								{
									count = new VideoCountData{ Id = no, Category = GetCategory()};
									save.VideoCount.Add(count);
								}
								count.Count++;
								if (count.Count >= release.Amount)
								{
									save.VideoCount.Remove(count);
									releaseItem();
								}
								else
								{
									SaveManager.Instance.Save();
									refresh?.Invoke();
								}
							}
							else
							{
								releaseItem();
							}
						}));
						break;
				}
			}
			finally
			{
				SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
			}
		}

		/// <summary>
		/// 課金処理.
		/// </summary>
		private void Purchase(string productId, UnityAction cb)
		{
			// Needs a GameObject tagged Purchase carrying a Purchase component in the scene.
			var comp = GameObject.FindWithTag("Purchase").GetComponent<Purchase>();
			comp.Buy(productId, cb);
		}

		/// <summary>
		/// 選択通知.
		/// </summary>
		public IObservable<int> OnSelected()
		{
			// Created on the first call and reused afterwards.
			return _StreamSelect ?? (_StreamSelect = new Subject<int>());
		}

		/// <summary>
		/// 押下.
		/// </summary>
		protected IObservable<Unit> OnClick()
		{
			// Returns null when no decide button is assigned; clicks within 0.1 s of the last
			// accepted one, or while the list parent is inactive in the hierarchy, are dropped.
			return _Decide?.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.10f)).Where(_ => _Parent.gameObject.activeInHierarchy);
		}

		protected abstract ReleaseId.CategoryId GetCategory();
		#endregion
	}
}
