namespace UnityGame.Data
{
	/// <summary>
	/// Facing of an avatar. Forward, Backward and Side index the per-facing tables of the player's
	/// Animator (0, 1, 2); Default is for any facing.
	/// </summary>
	public enum DirectionType
	{
		Forward = 0,
		Backward = 1,
		Side = 2,
		Default = 3,
	}
}
