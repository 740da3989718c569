/*
 * Shows one avatar part as an entry in a customize list. Start loads a prefab from Resources and
 * adds its sprite as an image scaled by Scaling. The base class uses the overrides below to get
 * the equipped state, release data, release category and number. AvatarData must be set before
 * Start runs, because both Start and Load read it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Data;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
	/// <summary> アバターアイテム </summary>
	public class AvatarItem : CustomizeItem
	{
		/// <summary> アバターデータ( 自身に表示しているアセット情報 ) </summary>
		public AvatarAsset AvatarData { get ; set ; }


		/// <summary> 起動時 </summary>
		protected override void Start()
		{
			base.Start();

			// This is the empty OptionFace entry numbered 0 that AvatarPresenter inserts. It is
			// always drawn at scale 1, whatever Scaling the presenter assigned.
			if (this.AvatarData.AvatarParts == AvatarParts.OptionFace && this.AvatarData.No == 0)
			{
				Scaling = 1f;
			}
			Load();
		}

		/// <summary> 読み込み </summary>
		async void Load() 
		{
			// The path is the part's enum name and its number, so an OptionFace entry with No 3
			// loads "OptionFace/3".
			var asset = Resources.LoadAsync<GameObject>(string.Format("{0}/{1}", this.AvatarData.AvatarParts, this.AvatarData.No));
			await asset;

			var prefab = (asset.asset as GameObject).GetComponent<PrefabAvatar>();
			// Parts other than Character and OptionFace keep the prefab's Data sprite.
			var sprite = prefab.Data;
			switch (this.AvatarData.AvatarParts)
			{
				case AvatarParts.Character:
					{
						sprite = prefab.CharacterHead(DirectionType.Default);
						break;
					}
				case AvatarParts.OptionFace:
					{
						sprite = prefab.OptionFace(DirectionType.Default);
						break;
					}
			}
			this.AddImage(sprite).transform.localScale = Vector3.one * this.Scaling;
		}

		/// <summary> 装備中チェック </summary>
		protected override bool IsEquipped()
		{
			// The saved Ids array holds one equipped number per part, indexed by the part's enum
			// value.
			return SaveManager.Instance.Game.Avatar.Ids[(int)this.AvatarData.AvatarParts] == this.AvatarData.No;
		}

		/// <summary> リリースしているか </summary>
		protected override ReleaseData GetReleaseData()
		{
			return this.AvatarData.ReleaseData;
		}

		/// <summary> リリースカテゴリ取得 </summary>
		protected override ReleaseId.CategoryId GetCategory()
		{
			return ReleaseId.GetCategory(this.AvatarData.AvatarParts);
		}

		protected override int GetNo()
		{
			return this.AvatarData.No;
		}
	}
}
