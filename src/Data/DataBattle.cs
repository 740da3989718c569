/*
 * Asset of score tables for rank and local matches, each stored as integer arrays for ranking and
 * kills.
 */
using System;
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "ペンギン/Battle")]
    public class DataBattle: DataBase
    {
		public ScoreData RankMatch;
		public ScoreData LocalMatch;
    }

	[Serializable]
	public class ScoreData
	{
		public int[] Ranking;
		public int[] Kill;
	}
}
