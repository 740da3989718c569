/*
 * Password screen on the member path, with the same save, Config and decide-button handling as the
 * leader screen, but it enters the Lobby as Member. Back plays the decide sound and closes the
 * popup, which lets LocalMenu's close callback turn its Back button on again.
 */
using System;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Scene.Local;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.App.Network;
using UniRx;
using UnityEngine.UI;

namespace UnityGame.App.Presenter
{
    public class LocalPasswordMember : UIBase
    {
        /// <summary>戻る</summary>
        [SerializeField]
        private Button _BtnBack = null;
        [SerializeField]
        private InputField _InputField = null;

        private void Start()
        {
            // Do plays the sound before Subscribe closes, one frame after a click that passed the
            // 0.1 s throttle while the popup root was active.
            _BtnBack.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => _UI.activeSelf)
                .DelayFrame(1)
                .Do(_ => PlaySeDecide())
                .Subscribe(_ => Close());

            var save = SaveManager.Instance;
            var btnDecide = _UI.FindObject("ButtonDecide")?.GetComponent<Button>();
            _InputField.OnEndEditAsObservable().Subscribe(x => {
                save.Game.LocalBattle.Password = x;
                btnDecide.interactable = x.Length > 0;
            });
            _InputField.text = save.Game.LocalBattle.Password;
            // Setting text does not raise end-edit, so the button is set here for the loaded
            // password.
            btnDecide.interactable = _InputField.text.Length > 0;

            OnDecideObservable().Subscribe(_ => {
                save.Save();
                Config.SetLocal(save.Game.LocalBattle.Password);
                Singleton<SceneManager>.Instance.Change(nameof(Scene.Lobby), true, new Scene.Local.SceneParam() { ConnectType = ConnectType.Member });
            });
        }
    }
}
