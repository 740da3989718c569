/*
 * Edits the player name inside a popup. Opening fills the input from the popup param, and the
 * decide button is enabled only while the text is non-empty. Deciding writes the text back into
 * that same param, where the caller reads it on close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityGame.Core;
using UnityGame.Core.UI;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// SettingName.
    /// </summary>
    public class SettingName : UIBase
    {
        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            var btnDecide = _UI.FindObject("ButtonDecide").GetComponent<Button>();
            var input = GetComponentInChildren<InputField>(true);

            input.OnEndEditAsObservable().Subscribe(x => 
                {
                    // Checked again each time editing ends. For example, clearing the field gives
                    // length 0 and disables the decide button.
                    btnDecide.interactable = (x.Length > 0);
                });

            // 開くときイベント.
            OnOpen().Subscribe(_ => 
                {
                    input.text = _PopupParam.GetParam<string>();
                    btnDecide.interactable = (input.text.Length > 0);
                });
            // 決定するときイベント.
            OnDecideObservable().Subscribe(_ => 
                {
                    _PopupParam.SetParam(input.text);
                });
        }
    }
}
