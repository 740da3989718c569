// Stand-in for Unity's UnityEngine.Handheld (records vibration and the busy spinner; see README).
namespace UnityEngine
{
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		/// Stand-in: how often Vibrate was called, and whether the spinner shows.
		public static int VibrateCount { get; private set; }
		public static bool ActivityIndicatorShown { get; private set; }

		public static void Vibrate() { VibrateCount++; }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { ActivityIndicatorShown = true; }
		public static void StopActivityIndicator() { ActivityIndicatorShown = false; }

		internal static void Reset()
		{
			VibrateCount = 0;
			ActivityIndicatorShown = false;
		}
	}
}
