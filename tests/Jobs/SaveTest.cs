/*
 * Tests SaveManager across launches. Restart destroys the current instance and makes a new one,
 * which reads save.dat from the persistent data path. The tests check the defaults of a new save
 * and that the coin and name labels follow changes. They check that the written file does not hold
 * the name in plain text and that a new launch reads every value back. An avatar without a body is
 * repaired on load, and an unreadable file gives a fresh save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UniRx;
using Xunit;

namespace Tests.Jobs
{
	public class SaveTest : GameTest
	{
		static string File { get { return Path.Combine(Application.persistentDataPath, "save.dat"); } }

		/// <summary>Starts the app's save again, as a new launch does.</summary>
		static SaveManager Restart()
		{
			var old = SaveManager.Instance;
			// The frame lets the old instance be destroyed before the new one is made.
			if (old != null) { Object.Destroy(old.gameObject); Frames(1); }
			Make("Save", null, typeof(SaveManager));
			return SaveManager.Instance;
		}

		[Fact]
		public void SaveWritesAnEncryptedFileTheNextLaunchReadsAndLabelsFollowIt()
		{
			var save = Restart();
			var coin = Make("Coin", null, typeof(Text), typeof(Coin)).GetComponent<Text>();
			var name = Make("Name", null, typeof(Text), typeof(PlayerName)).GetComponent<Text>();
			Frames(1);
			Assert.Equal("0", coin.text);
			var guid = save.Game.Guid;
			Assert.False(string.IsNullOrEmpty(guid));
			Assert.Equal(new[] { 1, 1, 0, 1 }, save.Game.Avatar.Ids);
			Assert.True(save.Config.IsSe && save.Config.IsBgm && !save.Config.IsTutorial);

			save.Game.PlayerName = "Pen";
			save.Coin = 250;
			save.Game.BattleLog.CoinTotal = 900;
			save.Game.BattleLog.Exp = 42;
			save.Game.BattleLog.RankCount[2] = 5;
			save.Game.ReleaseIds.Add(new ReleaseId { Category = ReleaseId.CategoryId.Weapon, Id = 3 });
			save.Game.ReleaseIds.Add(new ReleaseId { Category = ReleaseId.CategoryId.Stamp, Id = 7 });
			save.Game.Avatar.Ids[1] = 3;
			save.Game.Ad.InterstitialCount = 4;
			save.Config.IsBgm = false;
			Frames(1);
			Assert.Equal(new[] { "250", "Pen" }, new[] { coin.text, name.text });
			// The coin field inside BattleLog does not hold 250 as a plain value.
			Assert.NotEqual(250, Get(save.Game.BattleLog, "_Coin"));
			save.Save();
			Assert.DoesNotContain("Pen", Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(File)));

			save = Restart();
			var game = save.Game;
			Assert.Equal(new object[] { "Pen", guid, 250, 900, 42, 5, 4, false }, new object[] { game.PlayerName, game.Guid, save.Coin, game.BattleLog.CoinTotal, game.BattleLog.Exp, game.BattleLog.RankCount[2], game.Ad.InterstitialCount, save.Config.IsBgm });
			Assert.Equal(new[] { 1, 3, 0, 1 }, game.Avatar.Ids);
			Assert.Equal(new[] { "Weapon3", "Stamp7" }, game.ReleaseIds.Select(r => r.Category + "" + r.Id));
			var coins = new List<int>();
			// A new subscriber gets the current 250 first, then each change.
			save.StreamCoin.Subscribe(x => coins.Add(x));
			save.Coin -= 50;
			Assert.Equal(new[] { 250, 200 }, coins);
			NoErrors();
		}

		/// <summary>
		/// A body id of 0 resets all four ids to the defaults 1, 1, 0, 1; a body id of 2 keeps the
		/// saved ids.
		/// </summary>
		[Theory]
		[InlineData(new[] { 0, 3, 2, 2 }, new[] { 1, 1, 0, 1 })]
		[InlineData(new[] { 2, 3, 2, 2 }, new[] { 2, 3, 2, 2 })]
		public void AnAvatarWithoutABodyIsRepairedOnLoad(int[] saved, int[] loaded)
		{
			var save = Restart();
			save.Game.Avatar = new AvatarData { Ids = saved };
			save.Save();
			Assert.Equal(loaded, Restart().Game.Avatar.Ids);
		}

		[Fact]
		public void AnUnreadableFileStartsAFreshSave()
		{
			// Plain json is not a readable save, so the name in it is dropped.
			System.IO.File.WriteAllBytes(File, Encoding.UTF8.GetBytes("{\"Game\":{\"PlayerName\":\"Pen\"}}"));
			var save = Restart();
			Assert.Null(save.Game.PlayerName);
			// The fresh save makes a new 36-character guid.
			Assert.Equal(36, save.Game.Guid.Length);
			Assert.Equal(1, save.Game.Avatar.Ids[0]);
			// Saving the fresh state replaces the bad file, so the next launch still has no name.
			save.Save();
			Assert.Null(Restart().Game.PlayerName);
		}
	}
}
