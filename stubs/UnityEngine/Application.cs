// Stand-in for Unity's UnityEngine.Application (a settable data folder; OpenURL is recorded; see README).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string _DefaultPath;

		static Application() { Reset(); }

		/// Stand-in: settable; Host.Reset makes a fresh empty temp folder.
		public static string persistentDataPath { get; set; }
		public static string productName { get; set; }
		public static string identifier { get; set; }

		/// Stand-in: the URLs the game asked to open.
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); }

		internal static void Reset()
		{
			try { if (_DefaultPath != null && Directory.Exists(_DefaultPath)) Directory.Delete(_DefaultPath, true); }
			catch (IOException) { }
			_DefaultPath = Path.Combine(Path.GetTempPath(), "unitygame-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_DefaultPath);
			persistentDataPath = _DefaultPath;
			productName = "UnityGame";
			identifier = "com.example.unitygame";
			OpenedURLs.Clear();
		}
	}
}
