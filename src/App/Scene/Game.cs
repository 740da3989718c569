using UnityGame.App.Manager;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Game
	/// </summary>
	public class Game : Base
	{
		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			// The banner is hidden during play.
			Ad.AdBanner.Hide();
		}
	}
}
