namespace UnityGame.App.Scene
{
	/// <summary>
	/// What the tutorial lets the player do: Up..Left unlock that swipe (MoverTutorial indexes by
	/// the value), Stop takes every swipe back.
	/// </summary>
	public enum TutorialMove
	{
		Up = 0,
		Down = 1,
		Right = 2,
		Left = 3,
		Stop,
	}
}
