namespace UnityGame.Data
{
	/// <summary>
	/// Parts of an avatar; the value is the part's slot in AvatarData.Ids and its resource folder
	/// is the name.
	/// </summary>
	public enum AvatarParts
	{
		Character = 0,
		Weapon = 1,
		OptionFace = 2,
		OptionBody = 3,
	}
}
