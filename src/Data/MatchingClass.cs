namespace UnityGame.Data
{
	/// <summary>
	/// Ranked matching class, from the player's coins (DataLobby); the name goes into the room's
	/// properties, so only players of one class meet.
	/// </summary>
	public enum MatchingClass
	{
		Beginner,
		Intermediate,
		Advanced,
		Master,
	}
}
