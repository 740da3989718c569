namespace UnityGame.App.Action
{
	/// <summary>
	/// 戦績: what this player did in the match just played, for Awards and Result. Reset once
	/// Result has read it.
	/// </summary>
	public static class BattleLog
	{
		// 倒した数
		public static int Kill { get; set; }
		// 対戦人数
		public static int PlayerNum { get; set; }
		// 順位(0はまだ無し)
		public static int Ranking { get; set; }
		// 獲得コイン
		public static int TotalScore { get; set; }

		public static void Reset()
		{
			Kill = 0;
			PlayerNum = 0;
			Ranking = 0;
			TotalScore = 0;
		}
	}
}
