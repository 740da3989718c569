/*
 * Stage picker that sits between the local menu and the leader password screen. Back reopens
 * LocalMenu and closes this screen on its open. A selection from the StageSelectPresenter on the
 * same object is stored in Config.StageId before LocalPassword is shown, so the stage is already
 * set when the leader enters the Lobby.
 */
using System;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UniRx;
using UnityEngine.UI;
using System.Linq;
using UnityGame.Core;
using UnityGame.App.Action;

namespace UnityGame.App.Presenter
{
    public class LocalStage : UIBase
    {
        /// <summary>戻る</summary>
        [SerializeField]
        private Button _BtnBack = null;

        private void Start()
        {
            _BtnBack.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => _UI.activeSelf)
                .DelayFrame(1)
                .Subscribe(_ => {
                    UIManager.Instance.Show(nameof(LocalMenu), new PopupParam().SetOpen(Close));
                    PlaySeDecide();
                });

            GetComponent<StageSelectPresenter>().OnSelected()
                .Subscribe(x => {
                    Config.StageId = x;
                    UIManager.Instance.Show(nameof(LocalPassword), new PopupParam().SetOpen(Close));
                });
        }
    }
}
