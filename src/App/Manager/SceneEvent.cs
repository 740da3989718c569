namespace UnityGame.App.Manager
{
	/// <summary>
	/// Steps of a scene change, in the order SceneManager raises them.
	/// </summary>
	public enum SceneEvent
	{
		PreLoad,	// the new scene is about to load
		Loaded,		// the new scene has loaded
		Showed,		// the new scene is shown
		Hide,		// the scene is about to be hidden
		Hidden,		// the scene has been hidden
	}
}
