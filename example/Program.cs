using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGame.App.Manager;
using SceneManager = UnityGame.App.Manager.SceneManager;
using UnityGame.App.Scene;
using UnityGame.Core;

// The host's (Unity's) part for the boot scene: it makes the objects of the Init scene, steps frames
// until Init has started the SDKs, asked for notification permission and loaded Top, prints what
// happened and exits.
public static class Program
{
	public static int Main()
	{
		Host.RegisterScene("Init", () =>
		{
			var managers = new GameObject("Managers");
			managers.AddComponent<SaveManager>();
			managers.AddComponent<SoundManager>();
			managers.AddComponent<SceneManager>();
			managers.AddComponent<UIManager>();
			new GameObject("Fade").AddComponent<CanvasGroup>().transform.SetParent(managers.transform);
			managers.AddComponent<FadeManager>();
			managers.AddComponent<EffectManager>();
			UnityEngine.Object.DontDestroyOnLoad(managers);
			new GameObject("Init").AddComponent<Init>();
		});
		UnityEngine.SceneManagement.SceneManager.LoadScene("Init");

		for (var frame = 1; frame <= 10; frame++)
		{
			Host.Step();
			var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			Console.WriteLine("frame " + frame + ": scene " + scene);
			if (scene == "Top")
			{
				Console.WriteLine("SDKs: " + string.Join(", ", IgaworksUnityAOS.IgaworksUnityPluginAOS.Log) + "; " + string.Join(", ", Tenjin.Log));
				Console.WriteLine("Plugins: " + string.Join(", ", Plugins.Log));
				Console.WriteLine("Managers kept: " + (SaveManager.Instance != null && SoundManager.Instance != null));
				Console.WriteLine("Boot reached Top.");
				return 0;
			}
		}
		Console.WriteLine("Boot did not reach Top.");
		return 1;
	}
}
