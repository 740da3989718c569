/*
 * Tests SceneManager's scene stack through Changer buttons. Register makes a scene of a Base class
 * with one Changer to another scene, which either stacks the target or makes a single change.
 * Scene, Input and Changer find the scene root, its EventSystem and that button. The tests check
 * that opening a scene over Top disables Top's input and hides its canvas, and that going back
 * restores both. Going back to the bottom scene unloads every scene above it, and a single change
 * keeps the old scene until the new one is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using Xunit;
using SceneManager = UnityGame.App.Manager.SceneManager;

namespace Tests.Jobs
{
	public class SceneStackTest : TitleScenes
	{
		/// <summary>Registers a scene of the given class with one Changer button to another scene.</summary>
		static void Register<T>(string to, bool single) where T : Base
		{
			Host.RegisterScene(typeof(T).Name, () =>
			{
				var root = SceneRoot<T>();
				// Stats gets its six text fields set before it is activated.
				if (typeof(T) == typeof(Stats)) { foreach (var f in new[] { "_TextScore", "_TextRank", "_TextSurvival", "_TextDeath", "_TextKills", "_TextBattles" }) { Set(root, f, Text(f, root.transform)); } }
				// The button is named To plus the target; _IsSingle chooses a single change over
				// stacking.
				Add<Changer>(Button("To" + to, root.transform.Find("Canvas")).gameObject, "_Name", to, "_IsSingle", single);
				root.gameObject.SetActive(true);
			});
		}

		static T Scene<T>() where T : Component { return Object.FindObjectOfType<T>(); }
		static EventSystem Input<T>() where T : Component { return Scene<T>().GetComponentInChildren<EventSystem>(true); }
		static Button Changer<T>(string to) where T : Component { return Scene<T>().transform.Find("Canvas/To" + to).GetComponent<Button>(); }

		[Fact]
		public void ChangerOpensASceneOverTheTitleLockingInputAndAnotherGoesBack()
		{
			Managers();
			RegisterTop();
			Register<Setting>("Top", false);
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);
			// This Changer sets no _IsSingle and stacks Setting over Top.
			Add<Changer>(Button("ToSetting", Scene<Top>().transform.Find("Canvas")).gameObject, "_Name", "Setting");
			Frames(1);
			var events = SceneEvents();

			Click(Changer<Top>("Setting"));
			// The second click comes during the change and is ignored, so only one PreLoad event
			// follows.
			Click(Changer<Top>("Setting"));
			Frames(1);
			Assert.False(Input<Top>().enabled);
			Until(() => IsLoaded("Setting") && Input<Setting>().enabled);
			Assert.False(Scene<Top>().transform.Find("Canvas").gameObject.activeSelf);
			Assert.Single(events, e => e.Event == SceneEvent.PreLoad);
			// The weapon id changes while Setting is open; Top shows Weapon/2 once it is back on
			// top.
			SaveManager.Instance.Game.Avatar.Ids[1] = 2;

			Click(Changer<Setting>("Top"));
			Until(() => !IsLoaded("Setting") && Input<Top>().enabled);
			Assert.True(Scene<Top>().transform.Find("Canvas").gameObject.activeSelf);
			Until(() => ShownParts().Contains("Weapon/2"));
			Assert.Equal(new[] { "Character/1", "Weapon/2" }, ShownParts());
			Assert.False(SceneManager.Instance.IsExist("Setting"));
			NoErrors();
		}

		[Fact]
		public void BackToTheBottomSceneUnloadsEverySceneAboveIt()
		{
			Managers();
			RegisterTop();
			Register<Setting>("Stats", false);
			Register<Stats>("Top", false);
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);
			SceneManager.Instance.Change("Setting", false);
			Until(() => IsLoaded("Setting") && Input<Setting>().enabled);
			Click(Changer<Setting>("Stats"));
			Until(() => IsLoaded("Stats") && Input<Stats>().enabled);

			// The target Top lies below Setting and Stats in the stack, so both of them unload.
			Click(Changer<Stats>("Top"));
			Until(() => !IsLoaded("Setting") && !IsLoaded("Stats") && Input<Top>().enabled);
			Assert.True(SceneManager.Instance.IsExist("Top"));
			NoErrors();
		}

		[Fact]
		public void SingleChangeUnloadsTheOtherScenesOnceShown()
		{
			Managers();
			RegisterTop();
			Register<Setting>("Top", false);
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);

			// true makes this a single change, so Top unloads once Setting is shown.
			SceneManager.Instance.Change("Setting", true);
			Frames(1);
			Assert.True(IsLoaded("Top"), "the old scene stays while the new one fades in");
			Until(() => !IsLoaded("Top") && Input<Setting>().enabled);
			Assert.False(SceneManager.Instance.IsExist("Top"));
			NoErrors();
		}
	}
}
