/*
 * Shows a chain of review messages after a ranking of 1. One frame after Start, the saved battle
 * log is matched against the review table, and the prompt is shown if any entry matches. The
 * prompt hides the rectangle ad, and each path ends on a message whose button shows the ad again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.App.Action;
using UnityGame.Data;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.App.Manager;
using UnityGame.Ad;
using UniRx;
using System.Linq;

namespace UnityGame.App.Presenter
{
    public class Review : ActionBase
    {
        [SerializeField]
        private DataSystem _DataSystem = null;

        private void Start()
        {
            Observable.Return(Unit.Default)
                .Where( _ => BattleLog.Ranking == 1 )
                .DelayFrame(1)
                .Subscribe( _ =>
                {
                    var log = SaveManager.Instance.Game.BattleLog;

                    // An entry matches when the log Count is at most its Limit and RankCount[0]
                    // equals its Count. With Limit 10 and Count 3, a log Count of 7 with
                    // RankCount[0] of 3 matches, but a log Count of 11 does not.
                    var review = _DataSystem.Reviews
                        .Where(x => log.Count <= x.Limit)
                        .Where(x => log.RankCount[0] == x.Count)
                        .FirstOrDefault();
                    if( review != null )
                    {
                        ShowReview();
                    }
                });
        }

        private void ShowReview()
        {
            UnityAction<bool> adAction = isShow =>
            {
                if (isShow)
                    AdRectangle.Show();
                else
                    AdRectangle.Hide();
            };

            MessagePopup.PopupParam popup = MessagePopup.GetParamTwo(
                TextData.Get("Review1"),
                "Common_No",
                "Common_Yes");

            popup.Callback0 = () =>
            {
                // IsContinue keeps MessagePopup from closing and clearing its param. The follow-up
                // message then comes from a new Show call deferred through NextFrameAction.
                popup.IsContinue = true;
                NextFrameAction( () =>
                {
                    popup = MessagePopup.GetParamOne(TextData.Get("Review3"));
                    popup.Callback0 = () =>
                    {
                        adAction.Invoke(true);
                    };
                    UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(popup));
                });
            };
            popup.Callback1 = () =>
            {
                popup.IsContinue = true;
                NextFrameAction(() =>
                {
                    popup = MessagePopup.GetParamTwo(
                        TextData.Get("Review2"),
                        "Review2_No",
                        "Review2_Yes");

                    popup.Callback0 = () =>
                    {
                        adAction.Invoke(true);
                    };

                    // Yes opens the store page and then shows the ad again.
                    popup.Callback1 = () =>
                    {
                        Plugins.ShowReviewPage("YOUR_APP_STORE_ID");
                        adAction.Invoke(true);
                    };

                    UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(popup));
                });
            };
            UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(popup));
            adAction?.Invoke(false);
        }
    }
}
