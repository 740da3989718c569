using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Presenter;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.App.Scene;
using UnityGame.Data;
using UnityGame.Utility;
using SceneManager = UnityGame.App.Manager.SceneManager;

namespace Tests
{
	/// <summary>
	/// Scenes of the lobby, local play and match start tests: the Lobby (two player frames), the Game's
	/// Standby and Countdown, and the parts the other clients and the server play; Top is the title's.
	/// </summary>
	public abstract class LobbyScenes : TitleScenes
	{
		/// Stage 1 mini (Beginner, Intermediate), 2 (Beginner), 3 (Master), 4 mini (Master); local play lists 2 then 1.
		protected readonly DataStage Stages;
		/// Titles from exp 100, 300, 1000.
		protected readonly DataTitleofRank Titles;
		protected LobbyController Controller;
		protected Button BtnLeave, BtnStart;
		protected Text TextTime;
		protected List<LobbyFrame> Slots = new List<LobbyFrame>();

		/// <summary>
		/// Managers() is called before SaveManager() is read, and the player name and exp are
		/// written through that instance. Exp 150 is at least 100 and below 300, so it falls in the
		/// first of the three titles.
		/// </summary>
		protected LobbyScenes()
		{
			Stages = ScriptableObject.CreateInstance<DataStage>();
			Titles = ScriptableObject.CreateInstance<DataTitleofRank>();
			Stages.StageData = new List<StageData> {
				Stage(1, true, 1, StageDesign.Night, MatchingClass.Beginner, MatchingClass.Intermediate),
				Stage(2, false, 0, StageDesign.Snow, MatchingClass.Beginner),
				Stage(3, false, -1, 0, MatchingClass.Master),
				Stage(4, true, -1, 0, MatchingClass.Master),
			};
			// Each title gets its own new Sprite.
			Titles.TitleofRankData = new[] { 100, 300, 1000 }.Select(x => new TitleofRankData { Exp = x, Sprite = new Sprite() }).ToList();
			Managers();
			SaveManager().Game.PlayerName = "Pen";
			SaveManager().Game.BattleLog.Exp = 150;
		}

		/// <summary>
		/// Both start sets face each other. (1.5, 0, 1.5) turns 90° about y to face +x, and (5.5,
		/// 0, 3.5) turns 270° to face -x. Order 0 and 1 give the local list "2 then 1"; stages 3
		/// and 4 have -1.
		/// </summary>
		static StageData Stage(int no, bool mini, int order, StageDesign design, params MatchingClass[] classes)
		{
			return new StageData {
				No = no,
				ReleaseData = new ReleaseData { Type = ReleaseData.ReleaseType.Free },
				StageMatching = new StageMatchingData { IsMini = mini, Class = classes.ToList() },
				LocalBattle = new LocalBattleData { Order = order, Design = design },
				StartSet = new List<StartSetData> {
					new StartSetData { Pos = new Vector3(1.5f, 0, 1.5f), Angle = new Vector3(0, 90, 0) },
					new StartSetData { Pos = new Vector3(5.5f, 0, 3.5f), Angle = new Vector3(0, 270, 0) },
				},
			};
		}

		protected static UnityGame.App.Manager.SaveManager SaveManager() { return UnityGame.App.Manager.SaveManager.Instance; }

		/// <summary>Registers Lobby (its controller, two frames, the stamp list and the LobbyPlayer prefab), Top and Game.</summary>
		protected void RegisterLobby()
		{
			var lobbyData = ScriptableObject.CreateInstance<DataLobby>();
			lobbyData.Scale = 1f;
			lobbyData.MatchingSec = 10f;
			lobbyData.ReadySec = 3f;
			var avatars = ScriptableObject.CreateInstance<DataAvatar>();
			avatars.AvatarData = new List<AvatarAsset> {
				new AvatarAsset { No = 1, AvatarParts = AvatarParts.Character }, new AvatarAsset { No = 1, AvatarParts = AvatarParts.Weapon } };
			var stamps = ScriptableObject.CreateInstance<DataStamp>();
			stamps.StampData = Enumerable.Range(1, 2).Select(i => new StampData { No = i }).ToList();
			// Stamp No n gets the prefab "Stamp/n" with a sprite named "Stamp" + n, so a test can
			// tell which stamp a frame shows by its sprite name.
			stamps.StampData.ForEach(x => Set(Prefab("Stamp/" + x.No, typeof(PrefabAvatar)).GetComponent<PrefabAvatar>(), "_Default", new Sprite { name = "Stamp" + x.No }));

			var player = Make("LobbyPlayer", null, typeof(PhotonView));
			// The object stays inactive while LobbyPlayer is added, so its fields are set before
			// Unity wakes the component. It is activated again once registered.
			player.SetActive(false);
			Add<LobbyPlayer>(player, "_DataLobby", lobbyData, "_DataAvatar", avatars, "_Avatar", Make("Avatar", player.transform).transform);
			Resources.Register("LobbyPlayer", player);
			player.SetActive(true);

			// This builder runs on every load of Lobby, so Controller, the buttons and Slots
			// always point at the latest load.
			Host.RegisterScene("Lobby", () =>
			{
				var lobby = SceneRoot<Lobby>("Lobby/Root");
				var canvas = lobby.transform.Find("Canvas");
				BtnLeave = Button("Leave", canvas);
				BtnStart = Button("Start", canvas);
				TextTime = Text("Time", canvas);
				Controller = Add<LobbyController>(Make("Controller", canvas, typeof(PhotonView), typeof(CanvasGroup)),
					"_DataLobby", lobbyData, "_DataStage", Stages, "_BtnLeave", BtnLeave, "_BtnStart", BtnStart, "_TextTime", TextTime,
					"_StampView", Make("StampView", canvas), "_ContentRanking", Make("Ranking", canvas), "_ContentLocal", Make("Local", canvas));
				// _Canvas must be the CanvasGroup on the controller's own object, added above, so
				// it is set after Add returns.
				Set(Controller, "_Canvas", Controller.GetComponent<CanvasGroup>());
				Set(lobby, "_LobbyController", Controller);
				// There are two frames, with _Index 0 and 1. EnterLobby reads Slots[MyID - 1], so
				// only player IDs 1 and 2 have a frame.
				Slots = Enumerable.Range(0, 2).Select(i => Slot(i, canvas, stamps)).ToList();
				var list = Make("StampList", canvas);
				// The list is hidden before StampPresenter is added.
				list.SetActive(false);
				list.AddComponent<StampPresenter>();
				// The root is activated last, after the controller and both frames are wired.
				lobby.gameObject.SetActive(true);
			});
			// Top is registered too, so leaving the lobby has a scene to go to.
			RegisterTop();
			// LoadGame registers Game again with Standby and Countdown.
			Host.RegisterScene("Game", () => { });
		}

		LobbyFrame Slot(int index, Transform canvas, DataStamp stamps)
		{
			var go = Make("Frame" + index, canvas);
			var title = Make("Title", go.transform, typeof(Image));
			// SetType is a non-public nested enum reached by reflection; 1 is passed as its
			// underlying value.
			Add<TitleofRank>(title, "_DataTitleofRank", Titles, "_ImageTitle", title.GetComponent<Image>(),
				"_SetType", Enum.ToObject(typeof(TitleofRank).GetNestedType("SetType", BindingFlags.NonPublic), 1));
			var pos = Make("Position", go.transform).transform;
			// Frames sit 3 apart on x: index 0 at x 0, index 1 at x 3.
			pos.position = new Vector3(index * 3f, 1f, 5f);
			var stamp = Make("Stamp", go.transform);
			return Add<LobbyFrame>(go, "_DataStamp", stamps, "_Index", index, "_Position", pos, "_TextName", Text("Name", go.transform),
				"_StampRoot", stamp, "_ImageStamp", Make("Image", stamp.transform, typeof(Image)).GetComponent<Image>());
		}

		protected static string Name(LobbyFrame slot) { return ((Text)Get(slot, "_TextName")).text; }

		protected static Image Stamp(LobbyFrame slot) { return (Image)Get(slot, "_ImageStamp"); }

		/// <summary>Goes from a loaded Top to the lobby as the title or a local menu does, and waits for the room and the fade-in.</summary>
		protected void EnterLobby(object param = null)
		{
			if (!IsLoaded("Top")) { LoadTop(); }
			// Without a param, "Top" is sent, as when the title opens the lobby.
			SceneManager.Instance.Change("Lobby", true, param ?? "Top");
			// The wait ends only in a room, with Top unloaded and this player's frame showing the
			// name set in the constructor.
			Until(() => PhotonNetwork.inRoom && !IsLoaded("Top") && Name(Slots[PhotonUtility.MyID - 1]) == "Pen");
		}

		protected static void LoadTop()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			// LoadScene finishes on the next frame, so one frame is stepped.
			Frames(1);
		}

		/// <summary>The avatar parts that this player's own LobbyPlayer shows.</summary>
		protected static string[] MyAvatar()
		{
			// Single throws unless exactly one LobbyPlayer is owned here.
			var mine = UnityEngine.Object.FindObjectsOfType<LobbyPlayer>().Single(x => x.GetComponent<PhotonView>().isMine);
			return mine.transform.Find("Avatar").Cast<Transform>().Select(x => x.name).ToArray();
		}

		/// <summary>A ranked room made by another client.</summary>
		protected static void RankedRoom(string name, MatchingClass mc)
		{
			// The class is stored by its enum name; up to 4 players.
			PhotonNetwork.AddRemoteRoom(name, new Hashtable { { "M", "R" }, { "C", mc.ToString() } }, 4);
		}

		/// <summary>The copy of a remote player's LobbyPlayer that the network makes, filled from its owner's stream.</summary>
		protected static GameObject RemoteLobbyPlayer(PhotonPlayer remote, int stamp, int exp)
		{
			var prefab = Resources.Load<GameObject>("LobbyPlayer");
			// The owner is set on the prefab before Instantiate, so the copy belongs to the remote
			// player. It is reset to 0 afterwards, so later copies of the prefab are not owned by
			// that player.
			prefab.GetComponent<PhotonView>().ownerId = remote.ID;
			var copy = UnityEngine.Object.Instantiate(prefab, null);
			prefab.GetComponent<PhotonView>().ownerId = 0;
			// These values must follow the order in which OnPhotonSerializeView reads them. The
			// remote's ID comes first, and stamp and exp are the last two.
			Stream(copy.GetComponent<LobbyPlayer>(), remote.ID, 1, 1, 0, 1, stamp, exp);
			return copy;
		}

		/// <summary>What the owner's OnPhotonSerializeView wrote, read by this copy.</summary>
		internal static void Stream(NetworkAction target, params object[] data)
		{
			typeof(NetworkAction).GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(target, new object[] { new PhotonStream(false, data), new PhotonMessageInfo(null) });
		}

		/// <summary>An RPC of a NetworkAction sent by another client.</summary>
		internal static void Rpc<T>(Component target, params object[] args)
		{
			// The RPC is looked up by the full type name of T.
			target.GetComponent<RPCReceiver>().OnReceiveRPC(typeof(T).ToString(), args);
		}

		/// <summary>Connects and makes a room with remote players, or joins a room made by another client.</summary>
		internal static PhotonPlayer[] InRoom(int remotes, bool member = false)
		{
			PhotonNetwork.ConnectUsingSettings(Define.NetworkVersion);
			// One frame lets the connection finish before a room is made or joined.
			Frames(1);
			// A member joins at random, so only remote rooms added before this call can be joined,
			// "Other" among them.
			if (member) { PhotonNetwork.AddRemoteRoom("Other", null, 4); PhotonNetwork.JoinRandomRoom(); }
			else { PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 4 }, null); }
			Frames(1);
			// Remote players are named Rival0, Rival1 … and are returned in the order they were
			// added.
			return Enumerable.Range(0, remotes).Select(i => PhotonNetwork.AddRemotePlayer("Rival" + i)).ToArray();
		}

		/// <summary>Registers Game with Standby, Countdown (sprites 0..3) and the Player prefab, and loads it as the lobby does.</summary>
		protected Standby LoadGame(out Countdown countdown)
		{
			// Stage 2 is the non-mini Beginner stage.
			Config.StageId = 2;
			Standby standby = null;
			Countdown cd = null;
			// standby and cd are set only when the scene builder runs. They are read after one
			// frame, so they stay null if Game is not built by then.
			Host.RegisterScene("Game", () => standby = StageScenes.Standby(Stages, out cd));
			PhotonNetwork.LoadLevel("Game");
			Frames(1);
			countdown = cd;
			return standby;
		}

		/// <summary>The local menus' popups, kept across scenes: LocalMenu, LocalStage, the two password entries, MessagePopup.</summary>
		protected class LocalUi
		{
			public Button Leader, Member, StageDecide, Decide, MemberDecide, Ok;
			public InputField Input, MemberInput;
			public Transform Items;
			public GameObject Menu, Stage, Password, MemberPassword, Message;
		}

		protected LocalUi LocalMenus()
		{
			var ui = new LocalUi();
			var all = Make("Popups");
			// Popups survive scene changes, so one set serves Top, the lobby and later scenes.
			UnityEngine.Object.DontDestroyOnLoad(all);
			Prefab("Stage/1", typeof(PrefabAvatar));
			Prefab("Stage/2", typeof(PrefabAvatar));
			var item = Prefab("StageItem");
			Set(item.AddComponent<StageSelectItem>(), "_TextName", Text("Name", item.transform));

			var go = Popup("LocalMenu", all, out ui.Menu);
			Add<LocalMenu>(go, "_BtnBack", Button("Back", ui.Menu.transform), "_BtnLeader", ui.Leader = Button("Leader", ui.Menu.transform),
				"_BtnMember", ui.Member = Button("Member", ui.Menu.transform));

			go = Popup("LocalStage", all, out ui.Stage);
			ui.StageDecide = Button("Decide", ui.Stage.transform);
			Text("Text", ui.StageDecide.transform);
			Make("Coin", ui.StageDecide.transform);
			// Sprites is a non-public nested type, so it is created with nonPublic set to true.
			var sprites = Activator.CreateInstance(typeof(ItemPresenter).GetNestedType("Sprites", BindingFlags.NonPublic), true);
			Add<StageSelectPresenter>(go, "_DataStage", Stages, "_Parent", ui.Items = Make("Content", ui.Stage.transform).transform,
				"_PrefabItem", item, "_Decide", ui.StageDecide, "_Sprites", sprites);
			Add<LocalStage>(go, "_BtnBack", Button("Back", ui.Stage.transform));

			go = Popup("LocalPassword", all, out ui.Password);
			ui.Decide = Button("ButtonDecide", ui.Password.transform);
			ui.Input = Make("Input", ui.Password.transform, typeof(InputField)).GetComponent<InputField>();
			Add<LocalPassword>(go, "_BtnBack", Button("Back", ui.Password.transform), "_InputField", ui.Input);

			go = Popup("LocalPasswordMember", all, out ui.MemberPassword);
			ui.MemberDecide = Button("ButtonDecide", ui.MemberPassword.transform);
			ui.MemberInput = Make("Input", ui.MemberPassword.transform, typeof(InputField)).GetComponent<InputField>();
			Add<LocalPasswordMember>(go, "_BtnBack", Button("Back", ui.MemberPassword.transform), "_InputField", ui.MemberInput);

			go = Popup("MessagePopup", all, out ui.Message);
			var buttons = new[] { "Left", "Right", "Center" }.Select(x => Button(x, ui.Message.transform)).ToArray();
			buttons.ToList().ForEach(x => Text("Text", x.transform));
			// A one-button message uses Center, so Ok is Center.
			ui.Ok = buttons[2];
			Add<MessagePopup>(go, "_Text", Text("Message", ui.Message.transform), "_BtnLeft", buttons[0], "_BtnRight", buttons[1], "_BtnCenter", buttons[2]);
			Frames(1);
			return ui;
		}

		/// <summary>A popup object named as its class, with a hidden Root.</summary>
		static GameObject Popup(string name, GameObject parent, out GameObject root)
		{
			var go = Make(name, parent.transform);
			root = Make("Root", go.transform, typeof(CanvasGroup));
			// Root starts hidden, so UntilShown waits for the popup's own show.
			root.SetActive(false);
			return go;
		}

		/// <summary>Steps until the popup's root shows and no popup is fading.</summary>
		protected static void UntilShown(GameObject root)
		{
			Until(() => root.activeInHierarchy && !UnityGame.Core.UI.UIBase.IsTransition);
		}

		protected static string ActiveScene()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}
	}
}
