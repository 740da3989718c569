/*
 * Plays the tutorial from Top through moving, reading the message windows and shooting both block
 * pairs, to saving it done and reaching the Lobby. It also checks that a hit defeats a player
 * without an info panel. RegisterTutorial builds the scene and fills the Player, Windows, Blocks
 * and Camera fields. The Read, Move, Still and Shoot helpers then drive and observe that scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action.Camera;
using UnityGame.App.Action.Object;
using UnityGame.App.Action.Player;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Data;
using UnityGame.Touch;
using Xunit;

namespace Tests.Jobs
{
	public class TutorialTest : ManagerScenes
	{
		/// <summary>
		/// This field and those below it are set by the Tutorial builder; they are null until the
		/// scene loads.
		/// </summary>
		GameObject Player;
		GameObject[] Windows;
		GameObject[] Blocks;
		Transform Camera;

		[Fact]
		public void TutorialTeachesMovingAndShootingThenSavesItDoneAndGoesOnThroughTopToTheLobby()
		{
			EnterTutorial();

			Assert.Equal(new[] { "Welcome! Let's learn how to play.", "Swipe up to move forward.", "Follow the arrow to the marker." }, Read(0));
			Move(Vector3.right);
			Frames(30);
			// Moving sideways is not allowed yet, so the player stays at its start.
			Assert.Equal(new Vector3(0.5f, 0, 0.5f), Player.transform.position); // not unlocked yet
			Move(Vector3.forward);
			Frames(10);
			// Past marker 1 the player is stopped; the wait ends once its velocity is zero.
			Until(Still); // past marker 1 the tutorial stops the player
			Move(Vector3.right);
			Assert.Equal(2, Read(1).Length);
			Until(Still);
			// The first two blocks must be cleared before window 1 shows its third page.
			Shoot(Blocks.Take(2));
			Move(Vector3.right);
			Assert.Equal(3, Read(1).Length);
			Shoot(Blocks.Skip(2));
			Move(Vector3.right);

			Until(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Lobby").isLoaded);
			Assert.True(SaveManager.Instance.Config.IsTutorial);
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "save.dat")));
			// 500 coins is above the Beginner limit of 100 in RegisterTop's data, so the class is
			// Master.
			Assert.Equal(MatchingClass.Master, Config.MatchingClass);
			// The player goes on past x 10, but the camera stops at its _Max of x 10.
			Assert.Equal(10f, Camera.position.x);
			NoErrors();
		}

		[Fact]
		public void APlayerWithNoInfoPanelIsDefeatedByAHit()
		{
			EnterTutorial();
			((UnityGame.App.Action.Collision.ICollisionReceiver)Player.GetComponent<ActorTutorial>()).OnHit(new UnityGame.App.Action.Collision.HitParam(2, 1, Camera));
			Frames(30);
			Assert.False(Player.activeSelf);
			NoErrors();
		}

		/// <summary>From Top, as a first Battle does.</summary>
		void EnterTutorial()
		{
			// Mgr is stored here because the caller does not set it.
			Mgr = Managers();
			SaveManager.Instance.Game.PlayerName = "Pen";
			SaveManager.Instance.Game.BattleLog.CoinTotal = 500;
			RegisterTop();
			RegisterTutorial();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);
			Click(Object.FindObjectOfType<Top>().transform.Find("Battle").GetComponent<Button>());
			// Player is assigned last in the builder, so this wait ends only once the whole scene
			// is built.
			Until(() => Player != null);
		}

		/// <summary>Taps through the pages of a message window, returning the pages seen.</summary>
		string[] Read(int window)
		{
			var w = Windows[window];
			var text = w.GetComponent<Text>();
			// Clearing the text keeps a page left from before from ending the wait below.
			text.text = "";
			Until(() => w.activeSelf && text.text != "");
			var pages = new List<string>();
			// At most 60 taps, 2 frames apart. The same page is seen over several frames while it
			// types out, so it is recorded only once.
			for (var i = 0; i < 60 && w.activeSelf; i++)
			{
				if (!pages.Contains(text.text)) { pages.Add(text.text); }
				Tap(Vector3.zero);
				Frames(2);
			}
			// The window must have closed within the tap limit.
			Assert.False(w.activeSelf);
			return pages.ToArray();
		}

		bool Still() { return Player.GetComponent<Rigidbody>().velocity == Vector3.zero; }

		static void Move(Vector3 dir)
		{
			var from = new Vector3(300, 500, 0);
			// The swipe maps world x and z to screen x and y, 200 pixels from the same start.
			Swipe(from, from + new Vector3(dir.x, dir.z, 0) * 200);
		}

		static void Shoot(IEnumerable<GameObject> blocks)
		{
			// Taps every 30 frames, at most 20 times, until every given block is inactive.
			for (var i = 0; i < 20 && blocks.Any(b => b.activeSelf); i++)
			{
				Tap(Vector3.zero);
				Frames(30);
			}
			Assert.DoesNotContain(blocks, b => b.activeSelf);
		}

		void RegisterTop()
		{
			var lobby = ScriptableObject.CreateInstance<DataLobby>();
			// Beginner ends at 100 coins; Master has no limit set, which is why 500 coins land in
			// Master.
			lobby.Matching = new List<MatchingData> { new MatchingData { Class = MatchingClass.Beginner, CoinLimit = 100 }, new MatchingData { Class = MatchingClass.Master } };
			var avatars = ScriptableObject.CreateInstance<DataAvatar>();
			avatars.AvatarData = new List<AvatarAsset>();
			Host.RegisterScene("Top", () =>
			{
				var top = SceneRoot<Top>();
				Set(top, "_DataAvatar", avatars);
				Set(top, "_DataLobby", lobby);
				Set(top, "_BtnBattle", Button("Battle", top.transform));
				Set(top, "_Avatar", Make("Avatar", top.transform).transform);
				top.gameObject.SetActive(true);
			});
		}

		/// <summary>
		/// The Tutorial scene along x: the player at (0.5, 0.5); marker 1 up at z 3, markers 2, 3, 4 at x 3, 9, 14;
		/// two blocks at x 6, 7 and two at x 11, 12; the camera follows within x 0..10.
		/// </summary>
		void RegisterTutorial()
		{
			var ability = ScriptableObject.CreateInstance<DataAbility>();
			ability.AbilityPowerup = new List<AbilityPowerupData>
			{
				new AbilityPowerupData { Type = ItemType.MoveUp, Init = 2 },
				new AbilityPowerupData { Type = ItemType.ShellLifeUp, Init = 2 },
				new AbilityPowerupData { Type = ItemType.ShellNumUp, Init = 0.3f },
				new AbilityPowerupData { Type = ItemType.AttackUp, Init = 1 },
			};
			var avatars = ScriptableObject.CreateInstance<DataAvatar>();
			avatars.AvatarData = new List<AvatarAsset> { new AvatarAsset { No = 1, AvatarParts = AvatarParts.Character }, new AvatarAsset { No = 1, AvatarParts = AvatarParts.Weapon } };
			Prefab("Character/1", typeof(PrefabAvatar));
			Prefab("Weapon/1", typeof(PrefabAvatar));
			// The shell prefab is a kinematic trigger 0.2 wide, so it detects hits without physics
			// pushing it.
			var shell = Prefab("Shell", typeof(Rigidbody), typeof(BoxCollider));
			shell.GetComponent<Rigidbody>().isKinematic = true;
			shell.GetComponent<BoxCollider>().isTrigger = true;
			shell.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
			shell.AddComponent<UnityGame.App.Action.Shell.Shell>();

			Host.RegisterScene("Tutorial", () =>
			{
				var tutorial = SceneRoot<Tutorial>();
				var root = tutorial.transform;
				var cursor = Make("Cursor", root, typeof(UnityEngine.Animator));
				cursor.SetActive(false);
				// Two message windows, hidden until the tutorial opens them.
				Windows = new[] { 0, 1 }.Select(i => Make("Window" + i, root, typeof(CanvasGroup), typeof(Text), typeof(TypefaceAnimator))).ToArray();
				foreach (var w in Windows) { w.SetActive(false); }
				// Each marker is (name, x, z, depth). The markers after 1 are 10 deep in z, so
				// they cross the whole track.
				foreach (var m in new[] { ("1", 0.5f, 3f, 1f), ("2", 3f, 3f, 10f), ("3", 9f, 3f, 10f), ("4", 14f, 3f, 10f) })
				{
					var box = Make(m.Item1, root, typeof(BoxCollider)).GetComponent<BoxCollider>();
					box.isTrigger = true;
					box.center = new Vector3(m.Item2, 0.5f, m.Item3);
					box.size = new Vector3(1, 1, m.Item4);
				}
				Blocks = new[] { 6, 7, 11, 12 }.Select(x =>
				{
					var b = Make("Block" + x, root, typeof(BoxCollider), typeof(BlockTutorial));
					b.transform.position = new Vector3(x, 0, 0);
					// Each collider is centred at z 3 with depth 10, spanning z -2 to 8 in front
					// of the block.
					b.GetComponent<BoxCollider>().center = new Vector3(0.5f, 0.5f, 3f);
					b.GetComponent<BoxCollider>().size = new Vector3(1, 1, 10);
					return b;
				}).ToArray();

				var p = Make("Player", root, typeof(Rigidbody), typeof(BoxCollider), typeof(Provider), typeof(TouchInput));
				p.tag = "Player1";
				p.transform.position = new Vector3(0.5f, 0, 0.5f);
				p.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
				p.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1, 0.5f);
				Add<MoverTutorial>(p, "_DataAbility", ability);
				Add<ShooterTutorial>(p, "_DataAbility", ability);
				Add<ActorTutorial>(p, "_DataAvatar", avatars, "_AvatarRoot", Make("Avatar", p.transform).transform,
					"_Coll", Make("Coll", p.transform).transform, "_AvatarData", new AvatarData { Ids = new[] { 1, 1, 0, 1 } });
				// The camera is taken from under the scene root.
				Camera = root.Find("Camera");
				Add<FollowTutorial>(Camera.gameObject, "_Max", new Vector3(10, 0, 10));

				Set(tutorial, "_AnimatorCursor", cursor.GetComponent<UnityEngine.Animator>());
				Set(tutorial, "_Blocks1", Blocks.Take(2).ToArray());
				Set(tutorial, "_Blocks2", Blocks.Skip(2).ToArray());
				Set(tutorial, "_MessageWindow", Windows);
				tutorial.gameObject.SetActive(true);
				// This is set last, so EnterTutorial's wait sees a finished scene.
				Player = p;
			});
		}
	}
}
