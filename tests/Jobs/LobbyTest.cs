/*
 * Drives the online lobby through the LobbyScenes helpers. Each test registers the lobby, sets a
 * matching class and may add a ranked room. It then enters, adds or removes fake remote players
 * through PhotonNetwork and advances frames. The asserts read the countdown text, the leave
 * button, the room state and the loaded scene. Together the tests cover who becomes master, how
 * the master picks a stage, how joins and leaves restart the countdown, how leaving or being alone
 * returns to Top disconnected, and how a joiner gives up when Start never comes.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;

namespace Tests.Jobs
{
	public class LobbyTest : LobbyScenes
	{
		[Fact]
		public void RankedLobbyShowsEachPlayerCountsDownPicksAStageAndLoadsTheGame()
		{
			RegisterLobby();
			Config.MatchingClass = MatchingClass.Beginner;
			// The only existing room is of the Master class, so it does not match this Beginner
			// player.
			RankedRoom("Masters", MatchingClass.Master);
			EnterLobby();
			Assert.True(PhotonNetwork.isMasterClient, "no Beginner room to join: one is made");
			// The class goes into the matching parameters under key C, written as the enum name.
			Assert.Equal("Beginner", Config.MatchingParam["C"]);

			var copy = RemoteLobbyPlayer(PhotonNetwork.AddRemotePlayer("Rival"), 2, 500);
			Frames(3);
			Assert.Contains("Character/1", MyAvatar());
			Assert.Contains("Character/1", copy.transform.Find("Avatar").Cast<Transform>().Select(x => x.name));
			Assert.Equal(new Vector3(3, 1, 0), copy.transform.position);
			Assert.Equal(new[] { "Pen", "Rival" }, Slots.Select(Name));
			// The two slots show the rank-title sprites of ranks 1 and 2, in join order.
			Assert.Equal(new[] { Titles.TitleofRankData[1].Sprite, Titles.TitleofRankData[2].Sprite }, Slots.Select(x => x.GetComponentInChildren<UnityEngine.UI.Image>().sprite));
			Assert.Equal("Stamp2", Stamp(Slots[1]).sprite.name);
			Assert.False(Stamp(Slots[0]).transform.parent.gameObject.activeSelf, "no stamp picked");
			Assert.Equal("10", TextTime.text);
			Assert.Equal(1, Config.StageId);

			// Waits until two seconds are left, so the click below lands inside the locked period.
			Until(() => TextTime.text == "02");
			Click(BtnLeave);
			Frames(10);
			Assert.True(PhotonNetwork.inRoom, "leaving is locked in the last seconds");
			// The room closes when the countdown ends; the second argument allows a longer wait
			// than the default.
			Until(() => !PhotonNetwork.room.IsOpen, 300);
			// Ninety frames after the close the game still does not load, because the rival has
			// not reported Ready.
			Frames(90);
			Assert.NotEqual("Game", ActiveScene());
			// A Ready from actor 2 is the report the master still waits for; the Game scene
			// follows it.
			Rpc<LobbyController>(Controller, LobbyEvent.Ready, 2);
			Until(() => ActiveScene() == "Game", 10);
			NoErrors();
		}

		/// <summary>
		/// Cases pair a player count and class with the stage picked: Beginner gives 1 with one
		/// player and 2 with three, Master gives 4 with two players and 3 with four.
		/// </summary>
		[Theory]
		[InlineData(1, MatchingClass.Beginner, 1)]
		[InlineData(2, MatchingClass.Master, 4)]
		[InlineData(3, MatchingClass.Beginner, 2)]
		[InlineData(4, MatchingClass.Master, 3)]
		public void TheMasterPicksAStageOfTheClassMiniForUpToTwoPlayers(int players, MatchingClass mc, int stage)
		{
			RegisterLobby();
			Config.MatchingClass = mc;
			EnterLobby();
			// Adds players minus one rivals, so the room holds exactly players members.
			for (var i = 1; i < players; i++) { PhotonNetwork.AddRemotePlayer("Rival" + i); }
			Frames(1);
			Assert.Equal(stage, Config.StageId);
			// The design id is not fixed, so only its range from 0 to 2 is checked.
			Assert.InRange(Config.DesignId, 0, 2); NoErrors();
		}

		/// <summary>
		/// Alone, 120 frames take the countdown from 10 to 08. One join restarts it at 10 with
		/// leaving allowed. Three joins make four players, which shortens it to 03 and locks
		/// leaving. A leave after those three joins restarts it at 10 and unlocks leaving.
		/// </summary>
		[Theory]
		[InlineData(1, 0, "10", true)]
		[InlineData(3, 0, "03", false)]
		[InlineData(3, 1, "10", true)]
		public void EachJoinOrLeaveRestartsTheCountdownShortenedWhenTheRoomIsFull(int joins, int leaves, string shown, bool canLeave)
		{
			RegisterLobby();
			EnterLobby();
			Frames(120);
			Assert.Equal("08", TextTime.text);
			var rivals = Enumerable.Range(0, joins).Select(i => PhotonNetwork.AddRemotePlayer("Rival" + i)).ToList();
			// Leaves remove the first rivals, in join order.
			rivals.Take(leaves).ToList().ForEach(PhotonNetwork.RemoveRemotePlayer);
			Frames(1);
			Assert.Equal(shown, TextTime.text);
			Assert.Equal(canLeave, BtnLeave.interactable); NoErrors();
		}

		/// <summary>
		/// With leave true the button is clicked after 10 frames and Top must load within 60
		/// frames. With false the player stays alone and the wait allows 800 frames.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void LeaveOrBeingAloneAtTheDeadlineDisconnectsBackToTop(bool leave)
		{
			RegisterLobby();
			EnterLobby();
			if (leave) { Frames(10); Click(BtnLeave); }
			Until(() => IsLoaded("Top"), leave ? 60 : 800);
			Assert.True(leave || Time.time > 11, "alone, the lobby waits past the deadline");
			Assert.False(PhotonNetwork.connected);
			NoErrors();
		}

		/// <summary>
		/// This player joins the existing Beginner room, so it is not master and depends on the
		/// master's events.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AJoinedPlayerWhoseStartNeverComesGivesUpAfterThreeSeconds(bool startComes)
		{
			RegisterLobby();
			Config.MatchingClass = MatchingClass.Beginner;
			RankedRoom("Beginners", MatchingClass.Beginner);
			EnterLobby();
			Assert.Equal("Beginners", PhotonNetwork.room.Name);
			Assert.False(PhotonNetwork.isMasterClient);
			// Records the value after the event code of each Ready RPC the controller receives.
			var ready = new List<object>();
			Controller.GetComponent<RPCReceiver>().ReceiveRPCAsObservable()
				.Where(x => (LobbyEvent)x.Param1[0] == LobbyEvent.Ready).Subscribe(x => ready.Add(x.Param1[1]));

			// A Fadeout from the master makes this player send exactly one Ready, carrying 2.
			Rpc<LobbyController>(Controller, LobbyEvent.Fadeout);
			Frames(60);
			Assert.Equal(new object[] { 2 }, ready);
			if (startComes) { Rpc<LobbyController>(Controller, LobbyEvent.Start); }
			// Without a Start in these 180 frames the player leaves the room and Top loads; with a
			// Start it stays.
			Frames(180);
			Assert.Equal(startComes, PhotonNetwork.inRoom);
			Assert.Equal(!startComes, IsLoaded("Top"));
			NoErrors();
		}
	}
}
