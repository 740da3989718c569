using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// 端末の画面の大きさ (ゲームは解像度を変えないので Screen のまま)
	/// </summary>
	public static class Resolution
	{
		public static int DefaultWidth { get { return Screen.width; } }
		public static int DefaultHeight { get { return Screen.height; } }
	}
}
