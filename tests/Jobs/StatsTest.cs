/*
 * Tests the Stats scene and the TitleofRank widget. Titles supplies two ranks, at 100 and 300 exp.
 * Title wires a widget to that data, and tests drive it through Refresh and AddExp, then read its
 * slider, exp text and image.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UnityGame.Data;
using Xunit;

namespace Tests.Jobs
{
	public class StatsTest : GameTest
	{
		/// <summary>
		/// The order of these fields matches the expected strings asserted below.
		/// </summary>
		static readonly string[] Fields = { "_TextScore", "_TextRank", "_TextSurvival", "_TextDeath", "_TextKills", "_TextBattles" };

		/// <summary>Titles from 100 and 300 exp; the last one is the top rank.</summary>
		static DataTitleofRank Titles()
		{
			var data = ScriptableObject.CreateInstance<DataTitleofRank>();
			data.TitleofRankData = new List<TitleofRankData> {
				new TitleofRankData { Exp = 100, TextId = "Common_Ok", Sprite = new Sprite() },
				new TitleofRankData { Exp = 300, TextId = "Ranks3", Sprite = new Sprite() },
			};
			return data;
		}

		static TitleofRank Title(Transform parent, DataTitleofRank data, bool mine)
		{
			var go = Make("Title", parent);
			var image = Make("Image", go.transform, typeof(Image)).GetComponent<Image>();
			var slider = Make("Slider", go.transform, typeof(Slider)).GetComponent<Slider>();
			// SetType is a private nested enum: 0 when the title is the player's own, 1 otherwise.
			return Add<TitleofRank>(go, "_DataTitleofRank", data, "_ImageTitle", image, "_SliderExp", slider,
				"_TextExp", Text("Exp", go.transform), "_SetType", System.Enum.ToObject(typeof(TitleofRank).GetNestedType("SetType", System.Reflection.BindingFlags.NonPublic), mine ? 0 : 1));
		}

		[Fact]
		public void StatsShowTheSavedBattleLogTitleAndExp()
		{
			Managers();
			var log = SaveManager.Instance.Game.BattleLog;
			// RankCount {3, 1, 2, 4} shows as 3 survivals and 7 deaths (1 + 2 + 4).
			log.CoinTotal = 1234; log.Ranking = 2; log.RankCount = new[] { 3, 1, 2, 4 }; log.Kill = 9; log.Count = 10; log.Exp = 150;
			var data = Titles();
			Host.RegisterScene("Stats", () =>
			{
				var root = SceneRoot<Stats>();
				foreach (var f in Fields) { Set(root, f, Text(f, root.transform)); }
				Title(root.transform, data, true);
				var icon = Make("Icon", root.transform, typeof(Image));
				Text("Name", icon.transform);
				Add<RanksIcon>(icon, "_DataTitleofRank", data, "_Index", 1);
				root.gameObject.SetActive(true);
			});
			UnityEngine.SceneManagement.SceneManager.LoadScene("Stats");
			Frames(2);
			var stats = Object.FindObjectOfType<Stats>();
			Assert.Equal(new[] { "1234", "Rank 2", "3 times", "7 times", "9 kills", "10 times" }, Fields.Select(f => ((Text)Get(stats, f)).text));
			var title = stats.GetComponentInChildren<TitleofRank>();
			// Exp 150 passes 100 but not 300, so the title is index 1 and the bar is (150 - 100) /
			// (300 - 100) = 0.25, or 50/200.
			Assert.Equal(0.25f, title.GetComponentInChildren<Slider>().value, 3);
			Assert.Equal("Next rank 50/200", title.transform.Find("Exp").GetComponent<Text>().text);
			Assert.Same(data.TitleofRankData[1].Sprite, title.GetComponentInChildren<Image>().sprite);
			// Index 1 is the last title, so the icon reads Top rank.
			Assert.Equal("Top rank", stats.transform.Find("Icon/Name").GetComponent<Text>().text);
			Assert.Same(data.TitleofRankData[1].Sprite, stats.transform.Find("Icon").GetComponent<Image>().sprite);
			NoErrors();
		}

		[Theory]
		[InlineData(0, 0, 0f, "Next rank 0/100")]
		[InlineData(99, 0, 0.99f, "Next rank 99/100")]
		[InlineData(100, 1, 0f, "Next rank 0/200")]
		[InlineData(300, 1, 1f, "Top rank")]
		[InlineData(5000, 1, 1f, "Top rank")]
		public void TitleIsTheFirstWhoseExpIsNotReachedAndTheLastPastTheTop(int exp, int index, float bar, string text)
		{
			var title = Title(null, Titles(), false);
			// For example, 99 exp has not reached 100, so the result is index 0 with bar 0.99.
			// From 300 exp the last title holds, with a full bar.
			Assert.Equal(index, title.Refresh(exp));
			Assert.Equal(bar, title.GetComponentInChildren<Slider>().value, 3);
			Assert.Equal(text, title.transform.Find("Exp").GetComponent<Text>().text);
		}

		[Fact]
		public void GainedExpPopsTheTitleOnlyWhenTheRankChanges()
		{
			Managers();
			SaveManager.Instance.Game.BattleLog.Exp = 50;
			var title = Title(null, Titles(), false);
			var badge = title.GetComponentInChildren<Image>().transform;
			// Refreshing without a gain leaves the badge at its normal scale.
			title.Refresh(60, 0);
			Assert.Equal(Vector3.one, badge.localScale);
			title.AddExp(150);
			// The rank changes, so the badge grows past 1.4 and then settles back to one.
			Until(() => badge.localScale.x > 1.4f, 60);
			Frames(60);
			Assert.Equal(Vector3.one, badge.localScale);
			Assert.Equal("Next rank 50/200", title.transform.Find("Exp").GetComponent<Text>().text);
		}
	}
}
