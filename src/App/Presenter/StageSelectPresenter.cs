/*
 * Builds the stage selection list and handles the confirm click. Stages with a negative No or a
 * negative LocalBattle.Order are skipped, and the rest are created in ascending Order. Selecting
 * an item updates the decide button and records that item as current. The confirm click runs the
 * release check on the recorded stage; on success it stores the stage's design id in the network
 * config and emits the stage number on the select stream.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityGame.Data;
using UnityGame.App.Manager;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// ステージ選択プレゼンター.
    /// </summary>
    public class StageSelectPresenter : ItemPresenter
    {
        /// <summary>
        /// ステージデータ.
        /// </summary>
        [SerializeField]
        DataStage _DataStage;

        /// <summary>
        /// 開始時処理.
        /// </summary>
        void Start()
        {
            var game = SaveManager.Instance.Game;
            StageSelectItem selecting = null;

            _DataStage.StageData
                .Where(x => x.No >= 0)
                .Where(x => x.LocalBattle.Order >= 0)
                .OrderBy(x => x.LocalBattle.Order)
                .ToList()
                .ForEach(x => 
                    {
                        var item = Create<StageSelectItem>();

                        // Without a decide button nothing records a selection, so selecting stays
                        // null and the confirm handler below ignores every click.
                        if(_Decide)
                        {
                            item.OnSelecting()
                                .Subscribe(_ =>
                                    {
                                        UpdateDecideButton(x.ReleaseData, x.No, -1);
                                        selecting = item;
                                    });
                        }

                        item.StageData = x;
                    });

            // The null-conditional skips wiring when OnClick returns null, and the Where drops
            // clicks made before any item was selected.
            OnClick()?.Where(_ => selecting != null)
                .Subscribe(_ => 
                    {
                        var item = selecting.StageData;

                        CheckRelease(item.ReleaseData, item.No, () => 
                           {
                               // Set before the number is emitted, so a select-stream listener
                               // that reads the network config already sees this stage's design.
                               Network.Config.DesignId = (int)item.LocalBattle.Design;
                               _StreamSelect?.OnNext(item.No);
                           }, null);
                    });
        }

        /// <summary>
        /// 表示用分岐.
        /// </summary>
        protected override ReleaseId.CategoryId GetCategory()
        {
            return ReleaseId.CategoryId.Stage;
        }

        /// <summary>
        /// 決定ボタンが押せるときのテキスト取得.
        /// </summary>
        protected override string GetEnableText()
        {
            return TextData.Get("Common_Decide4");
        }
    }
}
