// Stand-in for Unity's UnityEngine.RectTransformUtility (screen and rect points through Camera's projection; see README).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// No camera gives the point's x, y (an overlay canvas works in screen pixels).
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}

		// Without a camera the screen point is a world point; with one, it is the point on the rect's plane that
		// the camera shows there (the rect facing the camera).
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = screenPoint;
			if (cam != null) {
				float depth = Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward);
				world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
