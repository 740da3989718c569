namespace UnityGame.App
{
	/// <summary>
	/// Items under blocks. The power-ups 0..6 index Ability's value table and Item's sprites.
	/// </summary>
	public enum ItemType
	{
		MoveUp = 0,		// move speed
		ShellLifeUp = 1,	// shell range
		ShellNumUp = 2,	// shot interval
		AttackUp = 3,	// shell damage
		VitalUp = 4,	// vitality
		Star = 5,		// a while of invincibility and full power
		Skull = 6,		// a while of slow, reversed moves
		None = -1,		// no item yet
	}
}
