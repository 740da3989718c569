/*
 * Tests the title scene and the matching parameters. It covers the name prompt for a new player,
 * Battle going to the tutorial first and to the lobby afterwards, moving straight on to a
 * requested scene, and how ranked and local room parameters are told apart and matched by
 * password.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Core.UI;
using UnityGame.Data;
using Xunit;
using SceneManager = UnityGame.App.Manager.SceneManager;

namespace Tests.Jobs
{
	public class TopTest : TitleScenes
	{
		[Fact]
		public void TitleShowsTheAvatarAsksANewPlayerForANameAndSendsBattleToTheTutorialFirst()
		{
			var input = NamePopup(Managers());
			RegisterTop();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);
			var events = SceneEvents();
			Until(() => input.gameObject.activeInHierarchy && !UIBase.IsTransition);
			// The title shows character 1 and weapon 1.
			Assert.Equal(new[] { "Character/1", "Weapon/1" }, ShownParts());

			TypeIn(input, "");
			Click(Decide(input));
			Frames(30);
			Assert.True(input.gameObject.activeInHierarchy, "an empty name cannot be decided");
			TypeIn(input, "Pen");
			Click(Decide(input));
			Until(() => !input.gameObject.activeInHierarchy);
			Assert.Equal("Pen", SaveManager.Instance.Game.PlayerName);

			Click(Battle);
			Until(() => IsLoaded("Tutorial"));
			var loaded = events.Single(e => e.Event == SceneEvent.Loaded);
			Assert.Equal(typeof(Lobby), ((Tutorial.SceneParam)loaded.Param).SceneType);
			NoErrors();
		}

		[Theory]
		[InlineData(100, MatchingClass.Beginner)]
		[InlineData(101, MatchingClass.Intermediate)]
		[InlineData(50000, MatchingClass.Master)]
		public void BattleAfterTheTutorialGoesOnceToTheLobbyOfTheCoinsClass(int coins, MatchingClass expected)
		{
			Managers();
			var game = SaveManager.Instance.Game;
			game.PlayerName = "Pen";
			game.BattleLog.CoinTotal = coins;
			SaveManager.Instance.Config.IsTutorial = true;
			// A non-null value here shows that loading Top clears MatchingParam.
			Config.MatchingParam = new Hashtable();
			RegisterTop();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);
			Assert.Null(Config.MatchingParam);
			var events = SceneEvents();

			Click(Battle);
			Frames(20);
			// The second click comes 20 frames into the first scene change. The single PreLoad
			// shows that it starts no second change.
			Click(Battle);
			Until(() => IsLoaded("Lobby"));
			Assert.Equal(expected, Config.MatchingClass);
			Assert.Equal("Top", events.Single(e => e.Event == SceneEvent.Loaded).Param);
			Assert.Single(events, e => e.Event == SceneEvent.PreLoad);
			NoErrors();
		}

		[Fact]
		public void TitleReachedWithATargetMovesStraightOnToIt()
		{
			Managers();
			SaveManager.Instance.Game.PlayerName = "Pen";
			RegisterTop();
			Host.RegisterScene("Setting", () => SceneRoot<Setting>().gameObject.SetActive(true));

			// The Top parameter names Setting, so Setting loads while Top stays loaded.
			SceneManager.Instance.Change("Top", true, new Top.SceneParam { SceneType = typeof(Setting) });
			Until(() => IsLoaded("Setting"));
			Assert.True(IsLoaded("Top"), "the target opens over the title");
			NoErrors();
		}

		[Theory]
		[InlineData("rank", true, false)]
		[InlineData("local", false, true)]
		[InlineData("none", false, false)]
		public void MatchingParamsTellRankedFromLocalRooms(string kind, bool rank, bool local)
		{
			Config.Reset();
			if (kind == "rank") { Config.SetRank(MatchingClass.Advanced); }
			if (kind == "local") { Config.SetLocal("1234"); }
			Assert.Equal(rank, Config.IsRank());
			Assert.Equal(local, Config.IsLocal());
			// A null parameter table is replaced with an empty one, which must not count as
			// ranked.
			Assert.Equal(rank, Config.IsRank(Config.MatchingParam ?? new Hashtable()));
		}

		[Fact]
		public void LocalRoomsMatchOnlyTheSamePassword()
		{
			Config.SetRank(MatchingClass.Master);
			var ranked = Config.MatchingParam;
			// The ranked table stores the class name under "C".
			Assert.Equal("Master", ranked["C"]);
			Config.SetLocal("1234");
			var other = new Hashtable { { "M", "L" }, { "P", "9999" } };
			Assert.Equal("1234", Config.GetPassword());
			Assert.True(Config.IsSamePassword(Config.MatchingParam));
			// This table differs only in its "P" value, so it does not match.
			Assert.False(Config.IsSamePassword(other));
			// A ranked table never matches a local password.
			Assert.False(Config.IsSamePassword(ranked));
		}
	}
}
