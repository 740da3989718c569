/*
 * Changes one component of anchoredPosition; the property returns a copy, so the whole vector is
 * written back.
 */
using UnityEngine;

namespace UnityGame.Core
{
	/// <summary>
	/// RectTransform の anchoredPosition の成分を一つだけ変える
	/// </summary>
	public static class RectTransformExtension
	{
		public static void SetAnchoredPositionX(this RectTransform self, float x)
		{
			var pos = self.anchoredPosition;
			pos.x = x;
			self.anchoredPosition = pos;
		}

		public static void SetAnchoredPositionY(this RectTransform self, float y)
		{
			var pos = self.anchoredPosition;
			pos.y = y;
			self.anchoredPosition = pos;
		}

		public static void AddAnchoredPositionY(this RectTransform self, float y)
		{
			var pos = self.anchoredPosition;
			// Moves relative to the current value, e.g. y 10 plus 5 gives 15.
			pos.y += y;
			self.anchoredPosition = pos;
		}
	}
}
