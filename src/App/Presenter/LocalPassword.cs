/*
 * Password screen on the leader path. On end of edit the input is copied into the save data, and
 * the decide button is enabled only for a non-empty password. Deciding saves, passes the password
 * to Config and changes to the Lobby scene as Leader. Back reopens the stage picker.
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
    public class LocalPassword : UIBase
    {
        /// <summary>戻る</summary>
        [SerializeField]
        private Button _BtnBack = null;
        [SerializeField]
        private InputField _InputField = null;

        private void Start()
        {
            _BtnBack.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => _UI.activeSelf)
                .DelayFrame(1)
                .Subscribe(_ =>
                {
                    UIManager.Instance.Show(nameof(LocalStage),new PopupParam().SetOpen(Close));
                    PlaySeDecide();
                });

            var save = SaveManager.Instance;
            var btnDecide = _UI.FindObject("ButtonDecide")?.GetComponent<Button>();
            _InputField.OnEndEditAsObservable().Subscribe(x => {
                save.Game.LocalBattle.Password = x;
                btnDecide.interactable = x.Length > 0;
            });
                _InputField.text = save.Game.LocalBattle.Password;
            // Assigning text does not raise end-edit, so the button state for the loaded password
            // is set here; an empty password leaves it disabled.
            btnDecide.interactable = _InputField.text.Length > 0;

            OnDecideObservable().Subscribe(_ => {
                save.Save();
                Config.SetLocal(save.Game.LocalBattle.Password);
                Singleton<SceneManager>.Instance.Change(nameof(Scene.Lobby), true, new Scene.Local.SceneParam() { ConnectType = ConnectType.Leader });
            });
        }
    }
}
