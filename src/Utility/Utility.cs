namespace UnityGame.Utility
{
	public static class Utility
	{
		private static readonly System.Random _Random = new System.Random();

		/// <summary>
		/// 何もしない (UnityAction の空の中身)
		/// </summary>
		public static void Nothing()
		{
		}

		/// <summary>
		/// 0 から n-1 の乱数
		/// </summary>
		public static int GetRandom(int n)
		{
			return _Random.Next(n);
		}
	}
}
