namespace UnityGame.App.Scene.Local
{
	/// <summary>
	/// How the lobby enters a local (password) room.
	/// </summary>
	public enum ConnectType
	{
		Leader,	// creates the room
		Member,	// joins the room; none found is reported to the player
		Both,	// joins the room, else creates it
	}
}
