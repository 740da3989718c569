/*
 * Binds one row of the settings screen to the saved data, with the serialized _Content value
 * choosing the row kind. Start reads SaveManager once and wires the row's child controls. The name
 * row opens the SettingName popup and writes its result back. The display, SE and BGM toggle rows
 * write each change into the config. The tutorial row fades out and changes scene. Each row that
 * changes a value calls save.Save() right after setting it, so the change is written out at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityGame.Core;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// SettingContent.
    /// </summary>
    public class SettingContent : MonoBehaviour
    {
        /// <summary>
        /// Content.
        /// </summary>
        enum Content
        {
            Name,
            Display,
            Se,
            Bgm,
            Tutorial,
            Restore,
        }

        /// <summary>
        /// _Content.
        /// </summary>
        [SerializeField]
        Content _Content;

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            // Each subscription below captures this one reference, so every lambda reads and
            // writes through the same save object.
            var save = SaveManager.Instance;

            switch(_Content)
            {
                case Content.Name:
                    {
                        var text = transform.Find("TextName").GetComponent<Text>();
                        text.text = save.Game.PlayerName;
                        // ThrottleFirst lets one click through and drops any further clicks in the
                        // next 0.1 seconds, so a quick double tap opens one popup.
                        GetComponentInChildren<Button>()
                            .OnClickAsObservable()
                            .ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
                            .Subscribe(_ => 
                            {
                                // The current name reaches the popup through this param.
                                // SettingName copies its input text back into the same param
                                // object on decide, and the close callback below reads it from
                                // there.
                                var uiParam = new UnityGame.Core.UI.PopupParam()
                                    .SetParam(save.Game.PlayerName);
                                var uiData = UIManager.Instance
                                    .Show(typeof(SettingName).Name, uiParam);
                                // Runs when the popup closes. The label and the save both take
                                // whatever string the param holds at that moment.
                                uiData.SetClose(() => 
                                    {
                                        save.Game.PlayerName = uiParam.GetParam<string>();
                                        text.text = save.Game.PlayerName;
                                        save.Save();
                                    });
                                SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                            });
                    }
                    break;

                case Content.Display:
                    // Each toggle change goes straight into IsShowName and is saved; Init then
                    // sets the toggle's starting state from the saved value.
                    GetComponentInChildren<IObservableEx<bool>>()
                        .OnStream()
                        .Subscribe(x => 
                            {
                                save.Config.IsShowName = x;
                                save.Save();
                            });
                    GetComponentInChildren<ButtonToggle>()
                        .Init(save.Config.IsShowName);
                    break;

                case Content.Se:
                    GetComponentInChildren<IObservableEx<bool>>()
                        .OnStream()
                        .Subscribe(x => 
                            {
                                save.Config.IsSe = x;
                                save.Save();
                                // Both flags are passed together, so the sound manager gets the
                                // stored BGM flag alongside the changed SE flag. The
                                // null-conditional skips the call when no SoundManager instance
                                // exists.
                                SoundManager.Instance?.SetSoundSetting(save.Config.IsSe, save.Config.IsBgm);
                            });
                    GetComponentInChildren<ButtonToggle>()
                        .Init(save.Config.IsSe);
                    break;

                case Content.Bgm:
                    GetComponentInChildren<IObservableEx<bool>>()
                        .OnStream()
                        .Subscribe(x => 
                            {
                                save.Config.IsBgm = x;
                                save.Save();
                                SoundManager.Instance?.SetSoundSetting(save.Config.IsSe, save.Config.IsBgm);
                            });
                    GetComponentInChildren<ButtonToggle>()
                        .Init(save.Config.IsBgm);
                    break;

                case Content.Tutorial:
                    GetComponentInChildren<Button>()
                        .OnClickAsObservable()
                        .ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
                        .First()
                        .Subscribe(_ => 
                            {
                                // First() ends the subscription after one accepted click, so the
                                // fade and scene change run once. SceneType tells the Tutorial
                                // scene that the Setting scene is where it was opened from.
                                FadeManager.Instance.BlackOut(0.25f, () => 
                                    {
                                        SceneManager.Instance.Change(typeof(Tutorial).Name, true, new Tutorial.SceneParam
                                            {
                                                SceneType = typeof(Setting),
                                            }, 0.25f);
                                    });
                                SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                            });
                    break;

                // This row kind has no behaviour in this component.
                case Content.Restore:
                    break;
            }
        }
    }
}
