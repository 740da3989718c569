using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// StampItem.
    /// </summary>
    public class StampItem : ScrollItem
    {
        /// <summary>
        /// Gets or sets the data stamp.
        /// </summary>
        /// <value>The data stamp.</value>
        public StampData StampData { get; set; }

        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        /// <value>The scale.</value>
        public float Scale { get; set; }

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            var save = SaveManager.Instance.Game.ReleaseIds;
            Resources.LoadAsync<GameObject>($"Stamp/{StampData.No}")
                .AsAsyncOperationObservable()
                .Where(x => x.isDone)
                .Select(x => x.asset as GameObject)
                .FirstOrDefault()
                .Subscribe(x => 
                    {
                        var prefabAvatar = x.GetComponent<PrefabAvatar>();
                        // A stamp counts as released when its release type is Free or the
                        // save holds a Stamp release id with this number.
                        var isRelease = (StampData.ReleaseData.Type == ReleaseData.ReleaseType.Free)
                            || save.Any(y => 
                                    (y.Category == ReleaseId.CategoryId.Stamp)
                                        && (y.Id == StampData.No));
                        var stamp = AddImage(prefabAvatar.Data);
                        stamp.transform.localScale = Vector3.one * Scale;
                        if(prefabAvatar.Prefab)
                        {
                            Instantiate(prefabAvatar.Prefab, stamp.transform);
                        }
                    });
        }
    }
}
