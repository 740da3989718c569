namespace UnityGame.App
{
	/// <summary>
	/// Look of a stage (Network.Config.DesignId). The name is part of the design prefab's path,
	/// "Stage/{stage}/Design{name}".
	/// </summary>
	public enum StageDesign
	{
		Grass,
		Snow,
		Night,
	}
}
