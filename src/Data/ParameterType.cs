namespace UnityGame.Data
{
	/// <summary>
	/// What an AvatarParameter sets.
	/// </summary>
	public enum ParameterType
	{
		Offset,			// a position offset (Offset)
		Reference,		// takes the parameters of part No
		SortingOrder,	// a drawing order (SortingType)
		Rotation,		// an angle (ValueF)
		AddParts,		// an extra sprite borrowed from SourceDirection
		Joint,			// a joint where options attach (JointType, Offset)
		SpriteChange,	// a sprite kind for a direction (AvatarKind)
		Scale,			// a uniform scale (ValueF)
		ScaleX,			// a scale of x (ValueF)
		ScaleY,			// a scale of y (ValueF)
		Effect,			// where an effect shows (Offset)
		Body,			// an option's own offset from its joint (Offset)
	}
}
