namespace UnityGame.Data
{
	/// <summary>
	/// Joints of a body where options attach; an option's Joint entry names the body's joint.
	/// </summary>
	public enum JointType
	{
		Head,
		Face,
		Body,
		Back,
	}
}
