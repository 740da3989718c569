// Stand-in for Unity's UnityEngine.Debug (errors to the console's error stream; plain logs are quiet; see README).
using System;

namespace UnityEngine
{
	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public static class Debug
	{
		sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

		public static ILogger unityLogger { get; private set; } = new Logger();

		// Stand-in only: what Log was given (quiet, but a test may read it); cleared by Reset.
		public static readonly System.Collections.Generic.List<string> Logged = new System.Collections.Generic.List<string>();

		public static void Log(object message) { if (unityLogger.logEnabled) Logged.Add(message?.ToString()); }
		public static void LogWarning(object message) { }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }

		static void Write(string text) { if (unityLogger.logEnabled) Console.Error.WriteLine(text); }

		internal static void Reset() { unityLogger = new Logger(); Logged.Clear(); }
	}
}
