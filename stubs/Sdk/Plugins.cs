// Stand-in for the game's native plugin bridge (Plugins: notifications, review page): records what it is asked.
using System.Collections.Generic;
using UnityEngine;

public static class Plugins
{
	public static readonly List<string> Log = new List<string>();

	static Plugins()
	{
		Host.Resetting += () => Log.Clear();
	}

	public static void PermitNotification() { Log.Add("PermitNotification"); }

	public static void SendLocalNotification(int type, int id, string title, string message, int delay)
	{
		Log.Add($"SendLocalNotification {type} {id} {title} {message} {delay}");
	}

	public static void CancelLocalNotification(int id) { Log.Add($"CancelLocalNotification {id}"); }

	public static void ShowReviewPage(string appId) { Log.Add($"ShowReviewPage {appId}"); }
}
