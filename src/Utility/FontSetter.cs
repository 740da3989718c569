/*
 * At start, replaces this object's Text font with TextData.Font, doing nothing when either the
 * Text component or that font is missing.
 */
using UnityGame.Core;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Utility
{
    public class FontSetter : MonoBehaviour
    {
		private void Start()
        {
			Text text = gameObject.GetText();
			if( text == null ) {
				return;
			}

			Font font = TextData.Font;
			if( font == null ) {
				return;
			}

			text.font = font;
        }
    }
}
