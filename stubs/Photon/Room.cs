// Stand-in for Photon PUN classic: PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby (rooms live in PhotonNetwork's in-process server).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public PhotonPlayer(int id, string nickName, bool isLocal)
	{
		ID = id;
		NickName = nickName;
		IsLocal = isLocal;
	}

	public int ID { get; internal set; }
	public string NickName { get; set; }
	public bool IsLocal { get; private set; }
	public bool IsMasterClient { get { return Room != null && Room.MasterClientId == ID; } }

	// The room this player is in (null when none).
	internal Room Room;
}

public class RoomInfo
{
	protected Hashtable _Properties = new Hashtable();
	protected string[] _PropertiesForLobby = new string[0];

	public string Name { get; protected set; }
	public int MaxPlayers { get; set; }
	public bool IsOpen { get; set; } = true;
	public bool IsVisible { get; set; } = true;

	// Null values remove keys, as Photon does.
	internal static void Merge(Hashtable target, Hashtable set)
	{
		if (set == null) return;
		foreach (var pair in set)
		{
			if (pair.Value == null) target.Remove(pair.Key);
			else target[pair.Key] = pair.Value;
		}
	}

	// The server matches a random join only against the properties listed for the lobby.
	internal bool MatchesLobbyFilter(Hashtable expected)
	{
		if (expected == null) return true;
		return expected.All(x => x.Key is string && _PropertiesForLobby.Contains((string)x.Key)
			&& _Properties.ContainsKey(x.Key) && Equals(_Properties[x.Key], x.Value));
	}
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal int MasterClientId;
	internal int LastActorId;

	internal Room(string roomName, RoomOptions options)
	{
		Name = roomName;
		MaxPlayers = options.MaxPlayers;
		IsOpen = options.IsOpen;
		IsVisible = options.IsVisible;
		Merge(_Properties, options.CustomRoomProperties);
		_PropertiesForLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
	}

	public int PlayerCount { get { return Players.Count; } }
	internal bool IsFull { get { return MaxPlayers > 0 && PlayerCount >= MaxPlayers; } }

	internal PhotonPlayer AddPlayer(PhotonPlayer player)
	{
		player.ID = ++LastActorId;
		player.Room = this;
		Players.Add(player);
		if (Players.Count == 1) MasterClientId = player.ID;
		return player;
	}

	// Takes the player out; a leaving master passes on to the lowest remaining ID. True when the master changed.
	internal bool RemovePlayer(PhotonPlayer player)
	{
		Players.Remove(player);
		player.Room = null;
		if (player.ID != MasterClientId) return false;
		MasterClientId = Players.Count > 0 ? Players.Min(x => x.ID) : 0;
		return Players.Count > 0;
	}
}

public class RoomOptions
{
	public byte MaxPlayers { get; set; }
	public bool IsOpen { get; set; } = true;
	public bool IsVisible { get; set; } = true;
	public Hashtable CustomRoomProperties { get; set; }
	public string[] CustomRoomPropertiesForLobby { get; set; }
}

public class TypedLobby
{
	// One lobby for all rooms here.
	public static readonly TypedLobby Default = new TypedLobby();
}
