// Stand-in for Photon PUN classic: PhotonNetwork, the client together with an in-process server (rooms in one static list, simulated remote players).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
	static readonly List<Room> _Rooms = new List<Room>();
	// Server answers: run at the next Host.Ticking (after the Update of the frame that asked).
	static readonly List<Action> _Pending = new List<Action>();
	static readonly List<GameObject> _Instantiated = new List<GameObject>();
	static Room _Room;
	static int _LastViewSubId;

	static PhotonNetwork()
	{
		Host.Ticking += Tick;
		Host.Resetting += Clear;
		Clear();
	}

	public static PhotonPlayer player { get; private set; }
	public static bool connected { get; private set; }
	public static bool insideLobby { get; private set; }
	public static bool inRoom { get { return _Room != null; } }
	public static bool autoJoinLobby { get; set; }
	public static bool automaticallySyncScene { get; set; }
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	// Server time in seconds.
	public static double time { get { return Time.time; } }
	public static Room room { get { return _Room; } }
	public static PhotonPlayer[] playerList { get { return _Room == null ? new PhotonPlayer[0] : _Room.Players.OrderBy(x => x.ID).ToArray(); } }
	public static PhotonPlayer masterClient { get { return playerList.FirstOrDefault(x => x.IsMasterClient); } }
	public static bool isMasterClient { get { return _Room != null && player.IsMasterClient; } }

	static void Clear()
	{
		_Rooms.Clear();
		_Pending.Clear();
		_Instantiated.Clear();
		_Room = null;
		_LastViewSubId = 0;
		player = new PhotonPlayer(-1, string.Empty, true);
		connected = false;
		insideLobby = false;
		autoJoinLobby = true;
		automaticallySyncScene = false;
	}

	static void Tick()
	{
		for (var n = _Pending.Count; n > 0 && _Pending.Count > 0; n--)
		{
			var answer = _Pending[0];
			_Pending.RemoveAt(0);
			answer();
		}
		if (_Room == null) return;
		foreach (var view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			// Views are serialized on every frame here, whereas PUN does it at its serialization
			// send rate, ten times a second by default.
			if (view.isMine && view.gameObject.activeInHierarchy) view.Serialize();
		}
	}

	// A callback goes to every component by name, with its argument and to the forms that take none.
	internal static void Raise(string message)
	{
		Host.SendToAll(message);
	}

	internal static void Raise(string message, object arg)
	{
		Host.SendToAll(message, new object[] { arg });
		Host.SendToAll(message);
	}

	static bool Refuse(string operation)
	{
		Debug.LogError(operation + " failed: the client is not connected, or is in a room already");
		return false;
	}

	// ---- connection ----

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected) return Refuse("ConnectUsingSettings");
		// gameVersion is ignored here, whereas PUN uses it to keep clients of different versions
		// apart.
		_Pending.Add(() =>
		{
			connected = true;
			Raise("OnConnectedToPhoton");
			ToMaster();
		});
		return true;
	}

	static void ToMaster()
	{
		insideLobby = autoJoinLobby;
		Raise(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
	}

	public static void Disconnect()
	{
		if (!connected) return;
		_Pending.Clear();
		LeaveCurrentRoom();
		connected = false;
		insideLobby = false;
		_Pending.Add(() => Raise("OnDisconnectedFromPhoton"));
	}

	// ---- rooms ----

	public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
	{
		// typedLobby is ignored, whereas PUN lists the new room in the lobby it names.
		if (!connected || inRoom) return Refuse("CreateRoom");
		_Pending.Add(() => Create(roomName, roomOptions));
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0)
	{
		if (!connected || inRoom) return Refuse("JoinRandomRoom");
		_Pending.Add(() =>
		{
			var found = _Rooms.FirstOrDefault(x => x.IsOpen && x.IsVisible && !x.IsFull
				&& (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
				&& x.MatchesLobbyFilter(expectedCustomRoomProperties));
			if (found == null) Raise("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
			else Enter(found);
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) { Debug.LogError("LeaveRoom failed: not in a room"); return false; }
		LeaveCurrentRoom();
		_Pending.Add(() =>
		{
			Raise("OnLeftRoom");
			ToMaster();
		});
		return true;
	}

	static void Create(string roomName, RoomOptions options)
	{
		if (!connected || inRoom) return;
		if (roomName != null && _Rooms.Any(x => x.Name == roomName))
		{
			Raise("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
			return;
		}
		var created = new Room(roomName ?? Guid.NewGuid().ToString(), options ?? new RoomOptions());
		_Rooms.Add(created);
		Enter(created, "OnCreatedRoom");
	}

	static void Enter(Room joined, string firstCallback = null)
	{
		_Room = joined;
		_LastViewSubId = 0;
		joined.AddPlayer(player);
		insideLobby = false;
		if (firstCallback != null) Raise(firstCallback);
		Raise("OnJoinedRoom");
	}

	// The local player goes out at once; what it instantiated goes with it.
	static void LeaveCurrentRoom()
	{
		if (_Room == null) return;
		foreach (var go in _Instantiated)
		{
			if (go != null) UnityEngine.Object.Destroy(go);
		}
		_Instantiated.Clear();
		_Room.RemovePlayer(player);
		if (_Room.PlayerCount == 0) _Rooms.Remove(_Room);
		_Room = null;
		player.ID = -1;
	}

	// ---- objects ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
	{
		if (!inRoom) { Debug.LogError("PhotonNetwork.Instantiate " + prefabName + " outside a room"); return null; }
		// group and data are ignored here. PUN also creates the object on the other clients and
		// passes data to its views as instantiation data.
		var prefab = Resources.Load<GameObject>(prefabName);
		var views = prefab == null ? new PhotonView[0] : prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " with a PhotonView"); return null; }

		// The prefab's views carry the ids while it is cloned, so the clone's Awake sees its owner.
		var ids = views.Select(_ => player.ID * 1000 + ++_LastViewSubId).ToArray();
		var saved = views.Select(x => new[] { x.viewID, x.ownerId }).ToArray();
		for (var i = 0; i < views.Length; i++) { views[i].viewID = ids[i]; views[i].ownerId = player.ID; }
		GameObject go;
		try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
		finally { for (var i = 0; i < views.Length; i++) { views[i].viewID = saved[i][0]; views[i].ownerId = saved[i][1]; } }

		var clones = go.GetComponentsInChildren<PhotonView>(true);
		for (var i = 0; i < clones.Length && i < ids.Length; i++)
		{
			clones[i].viewID = ids[i];
			clones[i].ownerId = player.ID;
		}
		_Instantiated.Add(go);
		var info = new PhotonMessageInfo(player);
		foreach (var component in go.GetComponents<MonoBehaviour>())
		{
			if (component != null) PhotonMessages.Invoke(component, "OnPhotonInstantiate", new object[0], info, false);
		}
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		var view = targetGo.GetComponent<PhotonView>();
		if (inRoom && view != null && !view.isMine && !isMasterClient)
		{
			Debug.LogError("PhotonNetwork.Destroy: " + targetGo.name + " belongs to another player");
			return;
		}
		_Instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	public static void LoadLevel(string levelName)
	{
		// Only this client loads the scene. In PUN, a master client with automaticallySyncScene
		// set also makes the other clients in the room load it.
		SceneManager.LoadScene(levelName);
	}

	// ---- stand-in only: what other clients would do ----

	// A remote player joins the current room (null when there is none, or it is closed or full).
	public static PhotonPlayer AddRemotePlayer(string name)
	{
		if (_Room == null || !_Room.IsOpen || _Room.IsFull) return null;
		var remote = _Room.AddPlayer(new PhotonPlayer(0, name, false));
		Raise("OnPhotonPlayerConnected", remote);
		return remote;
	}

	// A remote player leaves its room; when it was the master, the lowest remaining ID takes over.
	public static void RemoveRemotePlayer(PhotonPlayer remote)
	{
		if (remote == null || remote.IsLocal || remote.Room == null) return;
		var left = remote.Room;
		var switched = left.RemovePlayer(remote);
		if (left.PlayerCount == 0) _Rooms.Remove(left);
		if (left != _Room) return;
		Raise("OnPhotonPlayerDisconnected", remote);
		if (switched) Raise("OnMasterClientSwitched", masterClient);
	}

	// A room made by another client, whose master is a remote player; all its properties are listed for the lobby.
	public static Room AddRemoteRoom(string name, Hashtable props, int maxPlayers)
	{
		if (_Rooms.Any(x => x.Name == name)) return null;
		var made = new Room(name, new RoomOptions
		{
			MaxPlayers = (byte)maxPlayers,
			CustomRoomProperties = props,
			CustomRoomPropertiesForLobby = props == null ? null : props.Keys.OfType<string>().ToArray(),
		});
		made.AddPlayer(new PhotonPlayer(0, "Master", false));
		_Rooms.Add(made);
		return made;
	}
}
