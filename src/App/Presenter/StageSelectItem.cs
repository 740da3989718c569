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
    /// StageSelectItem.
    /// </summary>
    public class StageSelectItem : ScrollItem
    {
        /// <summary>
        /// Gets or sets the data stage.
        /// </summary>
        /// <value>The data stage.</value>
        public StageData StageData { get; set; }

        /// <summary>
        /// _TextName.
        /// </summary>
        [SerializeField]
        Text _TextName;

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            // The label template comes from the stage number, and the "{design}" placeholder is
            // then filled with the design's own text.
            _TextName.text = TextData.Get($"Stage{StageData.No}");
            var design = TextData.Get($"StageDesign{(int)StageData.LocalBattle.Design}");
            _TextName.text = _TextName.text.Replace("{design}", design);

            var save = SaveManager.Instance.Game.ReleaseIds;

            // FirstOrDefault yields null when nothing arrives, and the null check below stops a
            // missing asset from reaching GetComponent.
            Resources.LoadAsync<GameObject>($"Stage/{StageData.No}")
                .AsAsyncOperationObservable()
                .Where(x => x.isDone)
                .Select(x => x.asset as GameObject)
                .FirstOrDefault()
                .Where(x => x != null)
                .Subscribe(x => 
                    {
                        // 要解放チェック.
                        var prefabAvatar = x.GetComponent<PrefabAvatar>();
                        // A stage counts as released when its release type is Free or the
                        // save holds a Stage release id with this number.
                        var isRelease = (StageData.ReleaseData.Type == ReleaseData.ReleaseType.Free)
                            || save.Any(y => 
                                    (y.Category == ReleaseId.CategoryId.Stage)
                                        && (y.Id == StageData.No));
                        AddImage(prefabAvatar.Data);
                    });
        }
    }
}
