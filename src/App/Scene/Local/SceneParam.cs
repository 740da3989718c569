namespace UnityGame.App.Scene.Local
{
	/// <summary>
	/// Lobby parameter of a local match; the password is in Network.Config.MatchingParam.
	/// </summary>
	public class SceneParam
	{
		public ConnectType ConnectType { get; set; }
	}
}
