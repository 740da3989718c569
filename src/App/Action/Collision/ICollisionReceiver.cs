namespace UnityGame.App.Action.Collision
{
	/// <summary>
	/// Something that shells, falls and crushes hit.
	/// </summary>
	public interface ICollisionReceiver
	{
		void OnHit(HitParam param);
	}
}
