/*
 * Builds the selectable item list for one avatar part and stores the chosen piece in the save
 * data. The first time _Parent becomes active, it creates one AvatarItem per matching asset.
 * Clicking an item makes it the current selection and broadcasts it on a shared stream that every
 * item receives. The decide click goes through CheckRelease, and on success writes the item's
 * number into the saved Ids and saves. Showing or hiding the list resets the selection back to the
 * equipped item, and coin changes refresh the decide button.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Data;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
	/// <summary> アバタープレゼンター </summary>
	public class AvatarPresenter : ItemPresenter
	{
		/// <summary> データ </summary>
		[SerializeField]
		private DataAvatar _DataAvatar;

		/// <summary> パーツ </summary>
		[SerializeField]
		private AvatarParts _AvatarParts;


		/// <summary> 拡大率 </summary>
		[SerializeField]
		private float _Scaling = 1f;

		/// <summary> オフセット </summary>
		[SerializeField]
		private Vector2 _Offset = Vector2.zero;



		/// <summary> パーツ </summary>
		public AvatarParts AvatarParts { get { return _AvatarParts; } }


		/// <summary> 起動時 </summary>
		private void Start ()
		{
			var saveAvatar = SaveManager.Instance.Game.Avatar;

			// For OptionFace, an extra entry numbered 0 is put first, so the list offers a choice
			// with no option face.
			var assetAvatar = _DataAvatar.AvatarData.Where(x => x.AvatarParts == _AvatarParts).ToList();
			if (_AvatarParts == AvatarParts.OptionFace)
			{
				assetAvatar.Insert(0, new AvatarAsset() { No = 0,AvatarParts = _AvatarParts});
			}

			// Shared by every closure below. It stays null until an item is clicked or matches the
			// saved number.
			AvatarItem selecting = null;

			// Each item gets this as StreamUpdate, so all items see the same current selection.
			var stream = new Subject<AvatarItem>();

			var streamReset = new Subject<Unit>();

			// 初回更新
			this.UpdateAsObservable()
				.Where(_ => _Parent.gameObject.activeInHierarchy)
				.Take(1)
				.Subscribe(__ =>
				{
					// Items are created only once, on the first frame that _Parent is active.
					assetAvatar.ForEach(x =>
					{
						var item = this.Create<AvatarItem>();
						item.GetComponent<Button>()
							.OnClickAsObservable()
							.Subscribe(_ =>
							{
                                // The decide button is updated by comparing the clicked entry's
                                // release data and number with the equipped number.
                                UpdateDecideButton(x.ReleaseData, x.No, saveAvatar.Ids[(int)this._AvatarParts]);
								// セーブ用に保存
								selecting = item;
								if (this._StreamSelect != null)
								{
									this._StreamSelect.OnNext(x.No);
								}
								stream.OnNext(item);
							});
						// The item gets the DeepCopy result with reference parameters applied to
						// its Parameters; if the copy is null, null is passed instead.
						var asset = x.DeepCopy();
						AvatarUtil.ApplyReferenceParameter(_DataAvatar, asset == null ? null : asset.Parameters, this._AvatarParts);
						item.AvatarData = asset;
						item.Scaling = this._Scaling;
						item.Offset = this._Offset;
						item.StreamUpdate = stream;


						// The equipped piece starts selected; if no item matches the saved No,
						// selecting stays null and the list opens with nothing selected.
						if (saveAvatar.Ids[(int)this._AvatarParts] == x.No)
						{
							selecting = item;
						}

						// On each reset, only the item whose number equals the saved one reacts.
						// That item becomes the selection again, so any unsaved click is dropped.
						streamReset
							.Where(_ => saveAvatar.Ids[(int)this._AvatarParts] == item.AvatarData.No)
							.Subscribe(_ =>
							{
								selecting = item;
								stream.OnNext(selecting);
								if (this._StreamSelect != null)
								{
									this._StreamSelect.OnNext(selecting.AvatarData.No);
								}
							});
					});

					Observable
						.ReturnUnit().DelayFrame(1).Take(1)
						.Subscribe(_ =>
						{
							stream.OnNext(selecting);
						});

                    // The button only shows the equipped item's state if something matched the
                    // saved number.
                    if (selecting) UpdateDecideButton(selecting.AvatarData.ReleaseData, selecting.AvatarData.No, saveAvatar.Ids[(int)this._AvatarParts]);

                })
				.AddTo(this);

			var onClick = OnClick();
			if (onClick != null)
			{
				onClick
					.Where(_ => selecting != null)
					.Subscribe(_ =>
					{
						var asset = selecting.AvatarData;
						this.CheckRelease(asset.ReleaseData,asset.No,
							() =>
							{
                                // The save data changes only on the success path. The other path
                                // only re-broadcasts the selection and refreshes the button.
                                saveAvatar.Ids[(int)this._AvatarParts] = asset.No;
								SaveManager.Instance.Save();
								if (this._StreamSelect != null)
								{
									this._StreamSelect.OnNext(asset.No);
								}
								stream.OnNext(selecting);
                                UpdateDecideButton(asset.ReleaseData, asset.No, saveAvatar.Ids[(int)this._AvatarParts]);
                            },
							()=> 
							{
								stream.OnNext(selecting);
                                UpdateDecideButton(asset.ReleaseData, asset.No, saveAvatar.Ids[(int)this._AvatarParts]);
                            });
					});
			}


			// This makes the hide handler reset only after a show has been seen.
			bool isShow = false;
			// 表示された
			this._Parent.ObserveEveryValueChanged(x => x.gameObject.activeInHierarchy)
				.Where(x => x)
				.Do(_ =>
				{
					isShow = true;
				})
				.Where(_ => selecting)
				.Subscribe(_ =>
				{
					// 前回選択してたキャラを挿入
					streamReset.OnNext(Unit.Default);
                    UpdateDecideButton(selecting.AvatarData.ReleaseData, selecting.AvatarData.No, saveAvatar.Ids[(int)this._AvatarParts]);
                });

			// 非表示になった
			this._Parent.ObserveEveryValueChanged(x => x.gameObject.activeInHierarchy)
				.Where(x => !x)
				.Where(_ => selecting)
				.Where(_ => isShow)
				.Subscribe(_ =>
				{
					isShow = false;
					// Hiding the list puts the selection back to the equipped item.
					streamReset.OnNext(Unit.Default);
				});

			// コイン変動時
			SaveManager.Instance.StreamCoin
				.Where(_ => _Parent.gameObject.activeInHierarchy)
				.Where(_ => selecting)
				.Subscribe(_ =>
				{
                    UpdateDecideButton(selecting.AvatarData.ReleaseData, selecting.AvatarData.No, saveAvatar.Ids[(int)this._AvatarParts]);
                })
				.AddTo(this);

			// This one-frame-delayed broadcast is set up in Start regardless of whether the list
			// is active, and is skipped while selecting is null.
			Observable
				.ReturnUnit().DelayFrame(1).Take(1)
				.Where(_ => selecting)
				.Subscribe(_ =>
				{
					stream.OnNext(selecting);
				});
		}

		/// <summary> カテゴリ取得 </summary>
		protected override ReleaseId.CategoryId GetCategory()
		{
			return ReleaseId.GetCategory(this._AvatarParts);
		}
	}
}
