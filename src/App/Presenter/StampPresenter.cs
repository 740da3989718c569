/*
 * Lists stamps and handles their selection in one of two layouts, chosen in Start by _ScrollType.
 * The horizontal layout shows only released stamps. It emits a stamp number on the select stream
 * either on selection, or while updating a decide button. The vertical layout waits until the
 * scroll parent is visible, then creates an item for every stamp. One shared subject tells those
 * items which one is current. Its refresh action updates the decide button and hides it for
 * released stamps, and the confirm click runs the release check and then refreshes the same way.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// スタンププレゼンター.
    /// </summary>
    public class StampPresenter : ItemPresenter
    {
        /// <summary>
        /// スタンプデータ.
        /// </summary>
        [SerializeField]
        DataStamp _DataStamp;

        /// <summary>
        /// スケール.
        /// </summary>
        [SerializeField]
        float _Scale = 0.2f;

        /// <summary>
        /// 開始時処理.
        /// </summary>
        void Start()
        {
            if(_ScrollType == ScrollType.Horizontal)
            {
                SetupHorizontal();
            }
            else
            {
                SetupVertical();
            }
        }

        /// <summary>
        /// 横スクロール.
        /// </summary>
        void SetupHorizontal()
        {
            var save = SaveManager.Instance.Game;
            StampItem selecting = null;
            // Never reassigned in this method, so every UpdateDecideButton call in this layout
            // receives -1.
            var selected = -1;

            // Only stamps that are released, by Free type or a saved Stamp id, are listed in
            // horizontal mode.
            _DataStamp.StampData
                .Where(x => (x.ReleaseData.Type == ReleaseData.ReleaseType.Free)
                        || save.ReleaseIds.Any(y => 
                                (y.Category == ReleaseId.CategoryId.Stamp) 
                                    && (y.Id == x.No)))
                .ToList()
                .ForEach(x => 
                    {
                        var item = Create<StampItem>();

                        // With no decide button a selection is final and emitted at once.
                        // Otherwise selecting updates the button and still emits the number.
                        if(_Decide == null)
                        {
                            item.OnSelected()
                                .Subscribe(_ =>
                                    {
                                        _StreamSelect?.OnNext(x.No);
                                    });
                        }
                        else
                        {
                            item.OnSelecting()
                                .Subscribe(_ =>
                                    {
                                        UpdateDecideButton(x.ReleaseData, x.No, selected);
                                        selecting = item;

                                        _StreamSelect?.OnNext(x.No);
                                    });

                            // The first created item is held as the initial selection.
                            if(selecting == null)
                            {
                                selecting = item;
                            }
                        }

                        item.StampData = x;
                        item.Scale = _Scale;
                    });
        }

        /// <summary>
        /// 縦スクロール.
        /// </summary>
        void SetupVertical()
        {
            var save = SaveManager.Instance.Game;
            StampCustomizeItem selecting = null;
            var stream = new Subject<StampCustomizeItem>();
            var refresh = new UnityAction<StampData>(data => 
                {
                    UpdateDecideButton(data.ReleaseData, data.No, selecting.StampData.No);

                    var isRelease = (data.ReleaseData.Type == ReleaseData.ReleaseType.Free)
                        || save.ReleaseIds.Any(x => 
                                (x.Category == GetCategory()) 
                                    && (x.Id == data.No));
                    // The decide button is shown only while the chosen stamp is unreleased. For
                    // example, a Free stamp hides it.
                    _Decide.gameObject.SetActive(!isRelease);
                });

            // 初回生成.
            this.UpdateAsObservable()
                .Where(_ => _Parent.gameObject.activeInHierarchy)
                .Take(1)
                .Subscribe(__ => 
                    {
                        // Item creation waits for the first frame in which _Parent is active in
                        // the hierarchy, and Take(1) makes it run once.
                        _DataStamp.StampData
                            .ForEach(x => 
                                {
                                    // 生成.
                                    var item = Create<StampCustomizeItem>();

                                    // ボタン.
                                    item.GetComponent<Button>()
                                        .OnClickAsObservable()
                                        .Subscribe(_ => 
                                            {
                                                // refresh runs before selecting is reassigned, so
                                                // UpdateDecideButton gets the clicked stamp's data
                                                // together with the previous selection's number.
                                                // Swapping these two lines would pass the clicked
                                                // stamp's own number instead.
                                                refresh.Invoke(item.StampData);
                                                selecting = item;
                                                _StreamSelect?.OnNext(x.No);

                                                // Every item holds this subject through
                                                // StreamUpdate, so each one is told which item is
                                                // now current.
                                                stream.OnNext(item);
                                            });

                                    item.StampData = x;
                                    item.Scaling = _Scale;
                                    item.StreamUpdate = stream;

                                    // 選択用.
                                    if(selecting == null)
                                    {
                                        selecting = item;
                                    }
                                });
                    });

            // Ignores confirm clicks until an item exists, and skips wiring when OnClick returns
            // null.
            OnClick()?.Where(_ => selecting != null)
                .Subscribe(_ => 
                    {
                        var item = selecting.StampData;

                        CheckRelease(item.ReleaseData, item.No, 
                                () => // 承認より.
                                {
                                    // On approval the stamp number is emitted before the items and
                                    // the decide button are refreshed. The other path emits
                                    // nothing, but still refreshes both.
                                    _StreamSelect?.OnNext(item.No);
                                    stream.OnNext(selecting);
                                    refresh.Invoke(item);
                                },
                                () => // 未承認より.
                                {
                                    stream.OnNext(selecting);
                                    refresh.Invoke(item);
                                });
                    });

            // スクロールビューが表示されたら.
            _Parent.ObserveEveryValueChanged(x => x.gameObject.activeInHierarchy)
                .Where(x => x)
                .Where(_ => selecting)
                .Subscribe(_ => 
                    {
                        // Each time the parent becomes visible again, the decide button is
                        // refreshed for the current stamp.
                        refresh.Invoke(selecting.StampData);
                    });

            // 1フレーム後に選択中のスタンプを通知.
            Observable.ReturnUnit()
                .DelayFrame(1)
                .Take(1)
                .Where(_ => selecting)
                .Subscribe(_ => 
                    {
                        // Pushes the current selection to the items once, one frame after setup.
                        // If no item has been created by then, the Where drops it.
                        stream.OnNext(selecting);
                    });
        }

        /// <summary>
        /// 表示用分岐.
        /// </summary>
        protected override ReleaseId.CategoryId GetCategory()
        {
            return ReleaseId.CategoryId.Stamp;
        }
    }
}
