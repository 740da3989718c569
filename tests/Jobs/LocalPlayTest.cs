/*
 * Tests local play, which works by password. A leader picks a stage and a password in the
 * LocalMenu and hosts a room. A member joins only a room whose P property matches what it typed,
 * and an empty password keeps the decide button disabled. A local lobby starts by itself only when
 * it is full. The menus are driven through the handles LocalMenus returns. Remote rooms and
 * players are faked through PhotonNetwork, and LobbyController RPCs are sent by hand.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene.Local;
using UnityGame.Core.UI;
using UnityGame.Utility;
using SceneParam = UnityGame.App.Scene.Local.SceneParam;
using Xunit;

namespace Tests.Jobs
{
	public class LocalPlayTest : LobbyScenes
	{
		[Fact]
		public void TheLeaderPicksAStageAndAPasswordHostsAndStartsTheMatchWithAMember()
		{
			RegisterLobby();
			var ui = LocalMenus();
			LoadTop();
			UIManager.Instance.Show("LocalMenu", null);
			UntilShown(ui.Menu);
			Click(ui.Leader);
			UntilShown(ui.Stage);
			Until(() => !ui.Menu.activeSelf);
			// The list shows Stage 2 before Stage 1, so item index 1 is Stage 1.
			Assert.Equal(new[] { "Stage 2 (Snow)", "Stage 1 (Night)" }, ui.Items.Cast<Transform>().Select(x => x.GetComponentInChildren<Text>().text));

			// Selecting the second item picks Stage 1, which comes with design id 2.
			ui.Items.GetChild(1).GetComponent<UnityGame.Core.UI.ScrollItem>().Selecting();
			Click(ui.StageDecide);
			UntilShown(ui.Password);
			Assert.Equal(1, Config.StageId);
			Assert.Equal(2, Config.DesignId);
			Assert.False(ui.Decide.interactable, "no password yet");
			// The button is still disabled, so this click loads no lobby.
			Click(ui.Decide);
			Frames(10);
			Assert.False(IsLoaded("Lobby"));

			TypeIn(ui.Input, "1234");
			Click(ui.Decide);
			// Deciding a password joins a room and unloads Top.
			Until(() => PhotonNetwork.inRoom && !IsLoaded("Top"));
			Assert.Equal("1234", Config.GetPassword());
			// The typed password is kept both in Config and in the save's LocalBattle entry.
			Assert.Equal("1234", SaveManager().Game.LocalBattle.Password);
			Frames(2);
			Assert.Contains("Character/1", MyAvatar());
			Assert.True(BtnStart.gameObject.activeSelf);
			Assert.False(BtnStart.interactable, "alone, the match cannot start");

			// One member is enough for the leader to start the match.
			PhotonNetwork.AddRemotePlayer("Member");
			Frames(1);
			Click(BtnStart);
			// Start closes the room; Game loads once the member, actor 2, reports Ready.
			Rpc<LobbyController>(Controller, LobbyEvent.Ready, 2);
			Until(() => ActiveScene() == "Game");
			Assert.False(PhotonNetwork.room.IsOpen);
			Assert.Equal(1, Config.StageId);
			NoErrors();
		}

		[Theory]
		[InlineData("1234", true)]
		[InlineData("4321", false)]
		public void AMemberJoinsOnlyTheRoomOfItsPassword(string password, bool joins)
		{
			RegisterLobby();
			var ui = LocalMenus();
			// The fake room carries its password in property P and holds up to 4 players.
			PhotonNetwork.AddRemoteRoom("Leader", new Hashtable { { "M", "L" }, { "P", "1234" } }, 4);
			UIManager.Instance.Show("LocalMenu", null);
			UntilShown(ui.Menu);
			Click(ui.Member);
			UntilShown(ui.MemberPassword);
			TypeIn(ui.MemberInput, password);
			Click(ui.MemberDecide);
			if (joins) {
				Until(() => PhotonNetwork.inRoom);
				Assert.Equal("Leader", PhotonNetwork.room.Name);
			} else {
				// With no room of that password a message shows the Lobby_NoRoom text, and its OK
				// returns to Top disconnected.
				UntilShown(ui.Message);
				Assert.Equal(TextData.Get("Lobby_NoRoom"), ui.Message.transform.Find("Message").GetComponent<Text>().text);
				Click(ui.Ok);
				Until(() => IsLoaded("Top"));
				Assert.False(PhotonNetwork.connected);
			}
			NoErrors();
		}

		/// <summary>
		/// With nothing saved and nothing typed the field is empty. A saved 1234 prefills it, so
		/// decide is enabled. Typing an empty string over the saved value empties it again.
		/// </summary>
		[Theory]
		[InlineData(null, null, true)]
		[InlineData("1234", null, false)]
		[InlineData("1234", "", true)]
		public void AnEmptyPasswordCannotBeDecided(string saved, string typed, bool empty)
		{
			RegisterLobby();
			SaveManager().Game.LocalBattle.Password = saved;
			var ui = LocalMenus();
			UIManager.Instance.Show("LocalPasswordMember", null);
			UntilShown(ui.MemberPassword);
			if (typed != null) { TypeIn(ui.MemberInput, typed); }
			Assert.Equal(!empty, ui.MemberDecide.interactable);
			// The click is made in every case; only an enabled decide loads the lobby.
			Click(ui.MemberDecide);
			Frames(30);
			Assert.Equal(!empty, IsLoaded("Lobby"));
		}

		/// <summary>
		/// Two members make three players: the timer stays blank and leaving is allowed. Three
		/// members fill the room, which shows 0:03 and locks leaving.
		/// </summary>
		[Theory]
		[InlineData(2, "", true)]
		[InlineData(3, "0:03", false)]
		public void ALocalRoomStartsByItselfOnlyWhenFull(int members, string shown, bool canLeave)
		{
			RegisterLobby();
			LoadTop();
			Config.SetLocal("1234");
			EnterLobby(new SceneParam { ConnectType = ConnectType.Leader });
			for (var i = 0; i < members; i++) { PhotonNetwork.AddRemotePlayer("Member" + i); }
			Frames(1);
			Assert.Equal(shown, TextTime.text);
			Assert.Equal(canLeave, BtnLeave.interactable);
			Frames(60 * 4);
			// Sends Ready for actors 2 to members + 1, one for each member.
			for (var i = 2; i <= members + 1; i++) { Rpc<LobbyController>(Controller, LobbyEvent.Ready, i); }
			Frames(60 * 8);
			// Only the full room reaches Game in the eight seconds of frames after the reports.
			Assert.Equal(members == 3, ActiveScene() == "Game");
			NoErrors();
		}
	}
}
