namespace UnityGame.App
{
	/// <summary>
	/// Which piece or facing an avatar parameter is for. Hand1 and Hand2 are 1 and 2 (Avatar adds
	/// the hand index to them), HandL follows HandR and Leg2 follows Leg1; the name of each hand
	/// and leg becomes its object's name, so no two kinds share a value.
	/// </summary>
	public enum AvatarKind
	{
		Default = 0,
		Hand1 = 1,
		Hand2 = 2,
		HandR,
		HandL,
		Leg1,
		Leg2,
		Foward,
		Back,
		Side,
	}
}
