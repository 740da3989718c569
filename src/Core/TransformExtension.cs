/*
 * Extension methods that change one part of a Transform's world position or local Euler angles and
 * keep the rest, plus one that replaces the local scale outright.
 */
using UnityEngine;

namespace UnityGame.Core
{
	/// <summary>
	/// Transform の成分を一つだけ変える
	/// </summary>
	public static class TransformExtension
	{
		public static void SetPositionX(this Transform self, float x)
		{
			// position returns a copy of the vector, so the edited copy has to be assigned back or
			// the Transform does not move.
			var pos = self.position;
			pos.x = x;
			self.position = pos;
		}

		public static void SetPositionZ(this Transform self, float z)
		{
			var pos = self.position;
			pos.z = z;
			self.position = pos;
		}

		public static void SetLocalEulerAngleY(this Transform self, float y)
		{
			var angle = self.localEulerAngles;
			angle.y = y;
			self.localEulerAngles = angle;
		}

		public static void SetLocalEulerAngleZ(this Transform self, float z)
		{
			var angle = self.localEulerAngles;
			angle.z = z;
			self.localEulerAngles = angle;
		}

		public static void SetScale(this Transform self, float x, float y, float z)
		{
			self.localScale = new Vector3(x, y, z);
		}
	}
}
