/*
 * Moves this element to a bottom-anchored position on screens taller than 1136 pixels that are not
 * detected as iPhone 4, scaling the offset by screen density and by the screen's reference width
 * or height.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Utility;

/// <summary>
/// レイアウト調整.
/// </summary>
namespace UnityGame.App.Presenter
{
	public class LayoutSetter : MonoBehaviour
	{
		[SerializeField]
		private int _Offset = 300;

		private void Start()
		{
			// iPhone5c,5s,6,7 は、もともと指定位置にあるので何もしない
			if (ScreenUtility.IsIphone4())
			{
				return;
			}

			if (Screen.height <= 1136)
			{
				return;
			}

			// Height: 1136 を基準に位置を調整
			var scaledOffset = ScreenUtility.GetDensity() * _Offset;
			// Vertically long screens scale against a 640 width, others against a 1136 height; the
			// element is then raised by half its height.
			var position = ScreenUtility.IsVerticallyLong()
				? 640f / Screen.width * scaledOffset
				: 1136f / Screen.height * scaledOffset;

			var rectTransform = gameObject.GetRectTransform();
			var vector = rectTransform.anchoredPosition;
			vector.y = position + rectTransform.sizeDelta.y * 0.5f;
			if (ScreenUtility.IsVerticallyLong())
			{
				// ポートレイトモードの長い端末
				vector.y += ScreenUtility.ScalingWidthRounded(68);
			}
			rectTransform.anchoredPosition = vector;

			rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0f);
			rectTransform.anchorMax = new Vector2(rectTransform.anchorMin.x, 0f);
		}
	}

}
