using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;

namespace Tests
{
	/// <summary>
	/// Scene pieces of the sound, popup, ad and tutorial tests: sound clips, popups kept with the managers.
	/// </summary>
	public abstract class ManagerScenes : GameTest
	{
		protected GameObject Mgr;

		/// <summary>The managers, their sound lists holding one clip per Bgm and Se name (SE one second long).</summary>
		protected GameObject SoundManagers()
		{
			Mgr = Managers();
			Set(SoundManager.Instance, "_BgmList", Enum.GetNames(typeof(SoundManager.Bgm)).Select(x => AudioClip.Create(x, 44100, 1, 44100, false)).ToList());
			Set(SoundManager.Instance, "_SeList", Enum.GetNames(typeof(SoundManager.Se)).Select(x => AudioClip.Create(x, 44100, 1, 44100, false)).ToList());
			return Mgr;
		}

		/// <summary>Names of the clips playing now (the looping one is the BGM).</summary>
		protected static string[] Sounds(bool bgm = false)
		{
			return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(x => x.isPlaying && x.loop == bgm).Select(x => x.clip.name).ToArray();
		}

		/// <summary>A popup of type T under the managers: a Root (fading CanvasGroup) holding the given buttons.</summary>
		protected T Popup<T>(params string[] buttons) where T : UIBase
		{
			var go = Make(typeof(T).Name, Mgr.transform);
			go.SetActive(false);
			var root = Make("Root", go.transform, typeof(CanvasGroup));
			foreach (var b in buttons) { Label(Button(b, root.transform)); }
			root.SetActive(false);
			return go.AddComponent<T>();
		}

		/// <summary>The message popup: its text and left, right and center buttons.</summary>
		protected MessagePopup Message()
		{
			var popup = Popup<MessagePopup>("Left", "Right", "Center");
			var root = popup.transform.Find("Root");
			Set(popup, "_Text", Text("Message", root));
			foreach (var b in new[] { "Left", "Right", "Center" }) { Set(popup, "_Btn" + b, root.Find(b).GetComponent<Button>()); }
			popup.gameObject.SetActive(true);
			return popup;
		}

		protected static Button Label(Button b)
		{
			Text("Label", b.transform);
			return b;
		}

		/// <summary>A button of the open popup's root, by name.</summary>
		protected static Button Btn(UIBase popup, string name)
		{
			return popup.transform.Find("Root/" + name).GetComponent<Button>();
		}

		protected static string Shown(UIBase popup, string name = "Message")
		{
			var t = popup.transform.Find("Root/" + name);
			return t.gameObject.activeInHierarchy ? t.GetComponentInChildren<Text>().text : null;
		}

		protected static bool IsOpen(UIBase popup)
		{
			return popup.transform.Find("Root").gameObject.activeSelf;
		}

		/// <summary>Clicks, then lets the fades and throttles pass.</summary>
		protected static void Press(Button b)
		{
			Click(b);
			Frames(30);
		}
	}
}
