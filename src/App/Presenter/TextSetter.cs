/*
 * Fills the Text on this object from TextData when it starts, and applies TextData's font when one
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// TextSetter.
    /// </summary>
    public class TextSetter : MonoBehaviour
    {
        /// <summary>
        /// CommonText.
        /// </summary>
        enum CommonText
        {
            None,
            CmnBack,    // [戻る].
        }

        /// <summary>
        /// _CommonText.
        /// </summary>
        [SerializeField]
        CommonText _CommonText;

        /// <summary>
        /// _VariableName.
        /// </summary>
        [SerializeField]
        string _VariableName = string.Empty;

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            var text = gameObject.GetText();
            switch(_CommonText)
            {
                case CommonText.None:
                    // With None, the lookup key is taken as is from _VariableName.
                    text.text = TextData.Get(_VariableName);
                    break;

                default:
                    // Any other value builds the key from the enum name. For example, CmnBack
                    // looks up "Text_CmnBack".
                    text.text = TextData.Get($"Text_{_CommonText.ToString()}");
                    break;
            }

            // The font is replaced only when TextData has one; otherwise the Text keeps the font
            // it already has.
            if(TextData.Font != null)
            {
                text.font = TextData.Font;
            }
        }
    }
}
