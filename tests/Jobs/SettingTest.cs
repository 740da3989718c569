/*
 * Tests the Setting scene: renaming through the name popup, the display, SE and BGM switches, and
 * replaying the tutorial. Row builds each settings row as a SettingContent of a given kind. The
 * scene's builder stores the buttons, and the test clicks them and checks labels, saved config and
 * the sound manager.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.App.Scene;
using UnityGame.Core.UI;
using Xunit;

namespace Tests.Jobs
{
	public class SettingTest : TitleScenes
	{
		/// <summary>One row of the settings list: a SettingContent of the given kind with its button.</summary>
		static Button Row(Transform canvas, string content)
		{
			var row = Make(content, canvas);
			// The row stays inactive until _Content and its children are in place, so
			// SettingContent only starts with them ready.
			row.SetActive(false);
			// Content is a private nested enum, so the row name must match one of its members for
			// Enum.Parse to succeed.
			var kind = typeof(SettingContent).GetNestedType("Content", System.Reflection.BindingFlags.NonPublic);
			Set(row.AddComponent<SettingContent>(), "_Content", Enum.Parse(kind, content));
			var button = Button("Button", row.transform);
			// The Name row shows TextName beside its button. The Tutorial row has no label. Switch
			// rows get a Text inside the button and a ButtonToggle.
			if (content == "Name") { Text("TextName", row.transform); }
			else if (content != "Tutorial") { Text("Text", button.transform); button.gameObject.AddComponent<ButtonToggle>(); }
			row.SetActive(true);
			return button;
		}

		static string Label(Button b) { return b.GetComponentInChildren<Text>().text; }

		[Fact]
		public void SettingsRenameTheSwitchSoundAndDisplayAndReplayTheTutorial()
		{
			var input = NamePopup(Managers());
			var save = SaveManager.Instance;
			save.Game.PlayerName = "Pen";
			Button name = null, display = null, se = null, bgm = null, tutorial = null;
			// The buttons are set only when the scene loads and this builder runs; until then they
			// are null.
			Host.RegisterScene("Setting", () =>
			{
				var root = SceneRoot<Setting>();
				var canvas = root.transform.Find("Canvas");
				name = Row(canvas, "Name");
				display = Row(canvas, "Display");
				se = Row(canvas, "Se");
				bgm = Row(canvas, "Bgm");
				tutorial = Row(canvas, "Tutorial");
				root.gameObject.SetActive(true);
			});
			UnityEngine.SceneManagement.SceneManager.LoadScene("Setting");
			Frames(3);
			Assert.Equal("Pen", name.transform.parent.Find("TextName").GetComponent<Text>().text);
			Assert.Equal(new[] { "ON", "ON", "ON" }, new[] { display, se, bgm }.Select(Label));

			Click(name);
			// The popup is used only once it is open and any UI transition has finished.
			Until(() => input.gameObject.activeInHierarchy && !UIBase.IsTransition);
			Assert.Equal("Pen", input.text);
			TypeIn(input, "");
			Assert.False(Decide(input).interactable, "an empty name cannot be decided");
			TypeIn(input, "Rock");
			Click(Decide(input));
			Until(() => !input.gameObject.activeInHierarchy);
			Assert.Equal("Rock", name.transform.parent.Find("TextName").GetComponent<Text>().text);
			Assert.Equal("Rock", save.Game.PlayerName);

			Click(se);
			Click(display);
			Frames(1);
			// Only SE and display were clicked, so BGM still reads ON.
			Assert.Equal(new[] { "OFF", "OFF", "ON" }, new[] { display, se, bgm }.Select(Label));
			Assert.False(save.Config.IsSe);
			Assert.False(save.Config.IsShowName);
			Assert.True(save.Config.IsBgm);
			Assert.Equal(false, Get(SoundManager.Instance, "_IsSe"));
			Click(bgm);
			Assert.Equal(false, Get(SoundManager.Instance, "_IsBgm"));

			// Recording starts before the click, so the single Loaded event belongs to the
			// Tutorial load.
			var events = SceneEvents();
			Click(tutorial);
			Until(() => IsLoaded("Tutorial"));
			var loaded = events.Single(e => e.Event == SceneEvent.Loaded);
			// The Tutorial parameter carries Setting as its SceneType.
			Assert.Equal(typeof(Setting), ((Tutorial.SceneParam)loaded.Param).SceneType);
			NoErrors();
		}
	}
}
