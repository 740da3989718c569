// Stand-in for Unity's IMGUI (UnityEngine.GUI, GUIUtility, GUIStyle, GUIStyleState): draws nothing, no clicks.
namespace UnityEngine
{
	/// <summary>
	/// Label draws nothing and Button always returns false; Unity's IMGUI draws and reports clicks.
	/// </summary>
	public static class GUI
	{
		static GUI() { Host.Resetting += () => matrix = Matrix4x4.identity; }

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
				* Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}
}
