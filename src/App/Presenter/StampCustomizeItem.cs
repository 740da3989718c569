/*
 * List entry for one stamp on the customize screen. After the base setup it loads the Stamp/{No}
 * prefab from Resources asynchronously. It then adds the prefab's avatar image scaled by Scaling
 * and, when the avatar has a Prefab, instantiates it under that image. The overrides give the base
 * class the stamp's release data, the Stamp category and the stamp number, and report the stamp as
 * not equipped.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// StampCustomizeItem.
    /// </summary>
    public class StampCustomizeItem : CustomizeItem
    {
        /// <summary>
        /// Gets or sets the data stamp.
        /// </summary>
        /// <value>The data stamp.</value>
        public Data.StampData StampData { get; set; }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected override void Start()
        {
            // Runs the base class setup before the image is added.
            base.Start();

            var save = SaveManager.Instance.Game.ReleaseIds;
            Resources.LoadAsync<GameObject>($"Stamp/{StampData.No}")
                .AsAsyncOperationObservable()
                .Where(x => x.isDone)
                .Select(x => x.asset as GameObject)
                .Take(1)
                .Subscribe(x => 
                    {
                        var prefabAvatar = x.GetComponent<PrefabAvatar>();
                        var stamp = AddImage(prefabAvatar.Data);
                        // Scaling is a uniform factor. For example, StampPresenter's default of
                        // 0.2 draws the image at one fifth of its size.
                        stamp.transform.localScale = Vector3.one * Scaling;
                        if(prefabAvatar.Prefab)
                        {
                            Instantiate(prefabAvatar.Prefab, stamp.transform);
                        }
                    });
        }

        /// <summary>
        /// 装備中か.
        /// </summary>
        protected override bool IsEquipped()
        {
            return false;
        }

        /// <summary>
        /// 解放データ取得.
        /// </summary>
        protected override ReleaseData GetReleaseData()
        {
            return StampData.ReleaseData;
        }

        /// <summary>
        /// 表示用分岐.
        /// </summary>
        protected override ReleaseId.CategoryId GetCategory()
        {
            return ReleaseId.CategoryId.Stamp;
        }

        /// <summary>
        /// 番号を取得.
        /// </summary>
        protected override int GetNo()
        {
            return StampData.No;
        }
    }
}
