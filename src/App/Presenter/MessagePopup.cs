/*
 * Generic message popup with one or two buttons. Each open reads a PopupParam from the open
 * parameters, hides all three buttons, writes the message, and shows either the center button or
 * the left and right pair, labelled through TextData ids. Left and center both run Callback0 and
 * right runs Callback1. After the callback the popup closes unless IsContinue is set. The static
 * helpers build the two kinds of parameter.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.Utility;
using UniRx;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// メッセージポップアップ
    /// </summary>
    public class MessagePopup : UIBase
    {
        public enum ShowType { One, Two }

        /// <summary>
        /// Options for one showing: BtnTextId0 and Callback0 belong to the center or left button,
        /// and BtnTextId1 and Callback1 belong to the right one.
        /// </summary>
        public class PopupParam
        {
            public ShowType ShowType { get; set; }

            public string Message { get; set; }

            public string BtnTextId0 { get; set; }
            public UnityAction Callback0 { get; set; }

            public string BtnTextId1 { get; set; }
            public UnityAction Callback1 { get; set; }

            /// <summary>
            /// This is read after the callback runs, so a callback can set it to keep the popup
            /// open.
            /// </summary>
            public bool IsContinue { get; set; }
        }

        [SerializeField]
        private Text _Text = null;
        [SerializeField]
        private Button _BtnLeft = null;
        [SerializeField]
        private Button _BtnRight = null;
        [SerializeField]
        private Button _BtnCenter = null;

        
        private void Start()
        {
            // Shared by every handler; null means no popup is open, and the Where filters use it
            // to ignore clicks.
            MessagePopup.PopupParam param = null;
            OnOpen().Subscribe(x=> {
                param = _PopupParam.GetParam<PopupParam>();

                // All buttons are hidden first so that none stays visible from a previous showing
                // with a different ShowType.
                _BtnLeft.gameObject.SetActive(false);
                _BtnRight.gameObject.SetActive(false);
                _BtnCenter.gameObject.SetActive(false);

                _Text.text = param.Message;

                switch(param.ShowType)
                {
                    case ShowType.One:
                        _BtnCenter.gameObject.SetActive(true);
                        _BtnCenter.gameObject.GetChildText().text = TextData.Get(param.BtnTextId0);
                        break;
                    case ShowType.Two:
                        _BtnLeft.gameObject.SetActive(true);
                        _BtnLeft.gameObject.GetChildText().text = TextData.Get(param.BtnTextId0);

                        _BtnRight.gameObject.SetActive(true);
                        _BtnRight.gameObject.GetChildText().text = TextData.Get(param.BtnTextId1);
                        break;
                }
            });

            //----------------------
            // ボタン一つ
            //----------------------

            Observable.Merge(_BtnLeft.OnClickAsObservable(),_BtnCenter.OnClickAsObservable())
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => param != null)
                .Subscribe(_ =>
                {
                    param.Callback0?.Invoke();
                    // With IsContinue the param is kept and the popup stays open, so later clicks
                    // still reach its callbacks.
                    if( !param.IsContinue )
                    {
                        param = null;
                        Close();
                    }
                    PlaySeDecide();
                });

            //----------------------
            // ボタン二つの時
            //----------------------

            _BtnRight.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => param != null)
                .Subscribe(_ =>
                {
                    param.Callback1?.Invoke();
                    if (!param.IsContinue)
                    {
                        param = null;
                        Close();
                    }
                    PlaySeDecide();
                });
        }

        public static PopupParam GetParamOne( string msg )
        {
            // Only the center button is used, labelled by the Common_Ok text id, and no callback
            // is set.
            return new PopupParam()
            {
                ShowType = ShowType.One,
                Message = msg,
                BtnTextId0 = "Common_Ok",
            };
        }

        public static PopupParam GetParamTwo(string msg, string btnid0,string btnid1)
        {
            return new PopupParam()
            {
                ShowType = ShowType.Two,
                Message = msg,
                BtnTextId0 = btnid0,
                BtnTextId1 = btnid1,
            };
        }
    }
}
