namespace UnityGame.App.Action.Collision
{
	/// <summary>
	/// Something on the floor that a falling-away or crushing cell takes with it.
	/// </summary>
	public interface IBlockReceiver
	{
		void OnHit();
	}
}
