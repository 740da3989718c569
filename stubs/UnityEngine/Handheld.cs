// Stand-in for Unity's UnityEngine.Handheld (the busy spinner: no screen, so it shows nothing; see README).
namespace UnityEngine
{
	public enum AndroidActivityIndicatorStyle { Large = 0 }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
