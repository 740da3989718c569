using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;

namespace Tests.Jobs
{
	public class AwardsTest : GameTest
	{
		static readonly Sprite[] Titles = { new Sprite(), new Sprite(), new Sprite() };
		bool _Result;

		public AwardsTest()
		{
			BattleLog.Reset();
			Config.Reset();
			Managers();
			Host.RegisterScene("Result", () => _Result = true);
		}

		/// <summary>The Awards scene as its file makes it: tables, texts, light, avatar and title.</summary>
		static Awards Scene()
		{
			var battle = ScriptableObject.CreateInstance<DataBattle>();
			battle.RankMatch = new ScoreData { Ranking = new[] { 100, 50, 20, 10 }, Kill = new[] { 5, 12, 20 } };
			battle.LocalMatch = new ScoreData { Ranking = new[] { 40, 20, 10, 5 }, Kill = new[] { 1, 2, 3 } };
			var titles = ScriptableObject.CreateInstance<DataTitleofRank>();
			titles.TitleofRankData = new List<TitleofRankData>();
			for (var i = 0; i < 3; i++) { titles.TitleofRankData.Add(new TitleofRankData { Exp = new[] { 100, 300, 1000 }[i], Sprite = Titles[i] }); }
			titles.ExpKill = new List<int> { 10, 25, 40 };
			var avatar = ScriptableObject.CreateInstance<DataAvatar>();
			avatar.AvatarData = new List<AvatarAsset>();

			var awards = SceneRoot<Awards>();
			var canvas = awards.transform.Find("Canvas");
			var type = typeof(Awards).GetNestedType("Setting", System.Reflection.BindingFlags.NonPublic);
			var settings = Array.CreateInstance(type, 4);
			for (var i = 0; i < 4; i++) { settings.SetValue(Set(Activator.CreateInstance(type), "TextId", "Stage" + i), i); }
			var title = Make("Title", canvas);
			Add<TitleofRank>(title, "_DataTitleofRank", titles, "_ImageTitle", Make("Badge", title.transform, typeof(Image)).GetComponent<Image>(),
				"_SliderExp", Make("Bar", title.transform, typeof(Slider)).GetComponent<Slider>(), "_TextExp", Text("Exp", title.transform));
			Set(awards, "_DataAvatar", avatar);
			Set(awards, "_DataBattle", battle);
			Set(awards, "_DataTitleofRank", titles);
			Set(awards, "_Avatar", Make("Avatar", canvas, typeof(RectTransform)).GetComponent<RectTransform>());
			Set(awards, "_Light", Make("Light", canvas));
			Set(awards, "_Setting", settings);
			foreach (var (field, name) in new[] { ("_TextTitle", "Place"), ("_TextKill", "Kills"), ("_TextExp", "Earned") }) { Set(awards, field, Text(name, canvas)); }
			return awards;
		}

		static string Shown(Awards awards, string text) { return awards.transform.Find("Canvas/" + text).GetComponent<Text>().text; }

		[Fact]
		public void AwardsPaysForTheRankAndKillsSavesTheLogRaisesTheTitleAndATapGoesToResult()
		{
			var save = SaveManager.Instance;
			save.Coin = 10;
			save.Game.BattleLog.Exp = 90;
			BattleLog.Ranking = 2;
			BattleLog.Kill = 2;
			BattleLog.PlayerNum = 4;
			Config.SetRank(MatchingClass.Beginner);
			Awards awards = null;
			Host.RegisterScene("Awards", () => (awards = Scene()).gameObject.SetActive(true));
			// The finger that shot last in the match is still down as the awards come in.
			Host.SetMouse(true, Vector3.zero);
			SceneManager.Instance.Change("Awards", true, null, 0.5f);
			Frames(70);

			Assert.Equal((72, 62, 115, 62), (save.Coin, save.Game.BattleLog.CoinTotal, save.Game.BattleLog.Exp, BattleLog.TotalScore));
			var log = save.Game.BattleLog;
			Assert.Equal((1, 0, 1, 2), (log.Count, log.Win, log.Lose, log.Kill));
			Assert.Equal(new[] { 0, 1, 0, 0 }, log.RankCount);
			Assert.Equal(0, save.Game.LocalBattle.Count);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.dat")));
			Assert.Equal(TextData.Get("Stage1"), Shown(awards, "Place"));
			Assert.Equal(("Kills: 2", "EXP +25"), (Shown(awards, "Kills"), Shown(awards, "Earned")));
			Assert.False(awards.transform.Find("Canvas/Light").gameObject.activeSelf);
			Assert.Equal("Next rank 15/200", Shown(awards, "Title/Exp"));
			Assert.Same(Titles[1], awards.transform.Find("Canvas/Title/Badge").GetComponent<Image>().sprite);

			// Lifting that finger is not a tap; the next tap is.
			Host.SetMouse(false, Vector3.zero);
			Frames(2);
			Assert.False(_Result);
			Tap(Vector3.zero);
			Until(() => _Result, 60);
			NoErrors();
		}

		[Theory]
		// A win of two players starts further into the table and earns no kill exp.
		[InlineData(true, 2, 1, 0, 0, 20, 0, "Next rank 0/100")]
		// Kills past the tables earn their last entries.
		[InlineData(true, 4, 4, 5, 990, 30, 40, "Top rank")]
		// A local match pays from its own table and counts in the local log.
		[InlineData(false, 3, 1, 1, 95, 21, 10, "Next rank 5/200")]
		// No placing (the match ended without one): no rank coins, counted as a loss in the first slot.
		[InlineData(true, 4, 0, 1, 0, 5, 10, "Next rank 10/100")]
		public void AwardsCoinsAndExpFollowTheMatch(bool rank, int players, int ranking, int kills, int exp0, int coin, int exp, string title)
		{
			var save = SaveManager.Instance;
			save.Game.BattleLog.Exp = exp0;
			BattleLog.PlayerNum = players;
			BattleLog.Ranking = ranking;
			BattleLog.Kill = kills;
			if (rank) { Config.SetRank(MatchingClass.Beginner); } else { Config.SetLocal("1234"); }
			var awards = Scene();
			awards.gameObject.SetActive(true);
			Frames(70);

			Assert.Equal((coin, coin, exp0 + exp), (save.Coin, BattleLog.TotalScore, save.Game.BattleLog.Exp));
			Assert.Equal(ranking == 1 ? 1 : 0, save.Game.BattleLog.Win);
			Assert.Equal(1, save.Game.BattleLog.RankCount[Math.Max(ranking - 1, 0)]);
			Assert.Equal(rank ? (0, 0) : (1, kills), (save.Game.LocalBattle.Count, save.Game.LocalBattle.Kill));
			// No placing takes the first entry's light and title.
			Assert.Equal(ranking <= 1, awards.transform.Find("Canvas/Light").gameObject.activeSelf);
			Assert.Equal(title, Shown(awards, "Title/Exp"));

			// Left alone, the awards go on to Result after seven seconds.
			Frames(320);
			Assert.False(_Result);
			Until(() => _Result, 60);
			NoErrors();
		}
	}
}
