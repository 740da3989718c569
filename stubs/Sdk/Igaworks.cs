// Stand-in for the IGAWorks Android plugin (IgaworksUnityAOS): records what it is asked.
using System.Collections.Generic;
using UnityEngine;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		public static readonly List<string> Log = new List<string>();

		static IgaworksUnityPluginAOS()
		{
			Host.Resetting += () => Log.Clear();
		}

		public static void InitPlugin() { Log.Add("InitPlugin"); }

		public static class Common
		{
			public static void startApplication() { Log.Add("startApplication"); }
			public static void startSession() { Log.Add("startSession"); }
		}
	}
}
