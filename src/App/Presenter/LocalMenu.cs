/*
 * Drives the local play menu: Back returns to the Top scene, Leader opens the stage picker and
 * Member opens the member password popup. A local isActive flag is shared by the handlers and
 * captured by their closures. It turns on when the menu opens and off when it closes or while the
 * member popup is up, and only Back checks it.
 */
using System;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UnityGame.App.Scene.Local;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.App.Network;
using UniRx;
using UnityEngine.UI;
using UnityGame.Ad;

namespace UnityGame.App.Presenter
{
    public class LocalMenu : UIBase
    {
        /// <summary>戻る</summary>
        [SerializeField]
        private Button _BtnBack = null;
        /// <summary>リーダー</summary>
        [SerializeField]
        private Button _BtnLeader = null;
        /// <summary>メンバー</summary>
        [SerializeField]
        private Button _BtnMember = null;

        private void Start()
        {
            // Starts false so that Back does nothing until OnOpen has fired.
            var isActive = false;

            // 戻る
            _BtnBack.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => isActive)
                .DelayFrame(1)
                .Subscribe(_ =>
                {
                    // This runs one frame after the click; ThrottleFirst has already dropped any
                    // repeat clicks within 0.1 s.
                    UnityGame.Core.Singleton<SceneManager>.Instance.Change(nameof(Top), false);
                    PlaySeDecide();
                });

            // リーダー
            _BtnLeader.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    // This menu's Close is handed to the stage picker as its open callback.
                    UIManager.Instance.Show(nameof(LocalStage),new PopupParam().SetOpen(Close));
                    PlaySeDecide();
                });
            // メンバー
            _BtnMember.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ => {
                    // Back stays off while the member popup is up, and the popup's close callback
                    // turns it on again.
                    isActive = false;
                    UIManager.Instance.Show(nameof(LocalPasswordMember), new PopupParam().SetClose(()=> {
                        isActive = true;
                    })
                    );
                    PlaySeDecide();
                });

            // 開いたら有効
            OnOpen().Subscribe(_=> {
                isActive = true;
            });

            // 閉じたら無効
            OnClose().Subscribe(_ => {
                isActive = false;
            });

            AdBanner.Show();
        }
    }
}
