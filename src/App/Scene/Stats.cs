/*
 * Fills the stats labels from the saved battle log. Each label uses a localized unit template
 * whose {n} placeholder is replaced by the number. It then shows the banner ad.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Utility;
using UnityGame.App.Manager;
using UnityGame.Ad;

namespace UnityGame.App.Scene
{
public class Stats : Base
{
	[SerializeField]
	private Text _TextScore = null;
	[SerializeField]
	private Text _TextRank = null;
	[SerializeField]
	private Text _TextSurvival = null;
	[SerializeField]
	private Text _TextDeath = null;
	[SerializeField]
	private Text _TextKills = null;
	[SerializeField]
	private Text _TextBattles = null;

	private void Start()
	{
		// データのセット
		var log = SaveManager.Instance.Game.BattleLog;
		var textRank = TextData.Get("BattleLog_Unit1");
		var textCount = TextData.Get("BattleLog_Unit2");
		var textKill = TextData.Get("BattleLog_Unit3");
		_TextScore.text = string.Format("{0}", SaveManager.Instance.Game.BattleLog.CoinTotal);
		_TextRank.text = textRank.Replace("{n}", string.Format("{0}", log.Ranking));
		// Slot 0 of RankCount is treated as survivals.
		_TextSurvival.text = textCount.Replace("{n}", string.Format("{0}", log.RankCount[0]));
		// Deaths are slots 1 to 3 summed: with RankCount 5,2,1,0 survival shows 5 and this shows
		// 2+1+0 = 3.
		_TextDeath.text = textCount.Replace("{n}", string.Format("{0}", log.RankCount[1] + log.RankCount[2] + log.RankCount[3]));
		_TextKills.text = textKill.Replace("{n}", string.Format("{0}", log.Kill));
		_TextBattles.text = textCount.Replace("{n}", string.Format("{0}", log.Count));

		AdBanner.Show();
		}
}
}
