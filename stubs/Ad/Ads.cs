// Stand-in for the game's ad plugin bridge (UnityGame.Ad): no network; each ad records what it was asked.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityGame.Ad
{
	public static class AdBanner
	{
		public static bool IsShown { get; private set; }
		public static readonly List<string> Log = new List<string>();

		static AdBanner()
		{
			Host.Resetting += () => { IsShown = false; Log.Clear(); };
		}

		public static void Show() { IsShown = true; Log.Add("Show"); }
		public static void Hide() { IsShown = false; Log.Add("Hide"); }
		public static void PreLoad() { Log.Add("PreLoad"); }
	}

	public static class AdRectangle
	{
		public static bool IsShown { get; private set; }
		public static readonly List<string> Log = new List<string>();

		static AdRectangle()
		{
			Host.Resetting += () => { IsShown = false; Log.Clear(); };
		}

		public static void Show() { IsShown = true; Log.Add("Show"); }
		public static void Hide() { IsShown = false; Log.Add("Hide"); }
		public static void PreLoad() { Log.Add("PreLoad"); }
	}

	public static class AdInterstitial
	{
		public static readonly List<string> Log = new List<string>();

		static AdInterstitial()
		{
			Host.Resetting += () => Log.Clear();
		}

		public static void Show() { Log.Add("Show"); }
	}

	public static class AdVideo
	{
		public static readonly List<string> Log = new List<string>();

		static AdVideo()
		{
			Host.Resetting += () => Log.Clear();
		}

		// A video is always loaded: each subscriber is told true at once.
		public static IObservable<bool> StreamLoad
		{
			get { return Observable.Return(true); }
		}

		// The video plays to its end at once and the reward is given.
		public static void Show(UnityAction onReward)
		{
			Log.Add("Show");
			onReward?.Invoke();
		}
	}
}
