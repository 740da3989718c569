namespace UnityGame.App
{
	/// <summary>
	/// Hands out IDs.
	/// </summary>
	public interface IID
	{
		int GetID();
	}
}
