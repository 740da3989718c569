// Stand-in for Unity's UnityEngine.Screen (640x1136 unless SetResolution says otherwise; see README).
namespace UnityEngine
{
	public static class Screen
	{
		static Screen() { Reset(); }

		public static int width { get; private set; }
		public static int height { get; private set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void Reset() { SetResolution(640, 1136, true); }
	}
}
