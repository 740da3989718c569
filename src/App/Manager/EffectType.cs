namespace UnityGame.App.Manager
{
	/// <summary>
	/// Effects of the match; the value is the index of the prefab in EffectSystem's list.
	/// </summary>
	public enum EffectType
	{
		ShellHit,	// a shell hits something
		Block,		// a block breaks
		PlayerHit,	// a shell hits a player
		Kill,		// a player is beaten
		Fall,		// a player falls
	}
}
