// Stand-in for Unity's UnityEngine.Time (the clock advanced by Host.Step; see README).
namespace UnityEngine
{
	public static class Time
	{
		internal static double _Time;
		static double _Unscaled;

		public static float time { get { return (float)_Time; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Advances only through Advance, unlike Unity's, which follows the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)_Unscaled; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			_Unscaled += dt;
			deltaTime = dt * timeScale;
			_Time += deltaTime;
		}

		internal static void Reset()
		{
			_Time = _Unscaled = 0;
			deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
