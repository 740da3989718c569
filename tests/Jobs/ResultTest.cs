/*
 * Tests the Result scene, which Scene() builds in code with its data assets, four buttons and a
 * score text. The constructor resets the static battle log and config and makes the managers. It
 * also registers empty Lobby and Top scenes so that changes to them can complete. Watch records
 * every SceneParam that carries the Loaded event into _Loaded, and the tests read that list to see
 * where a button led and what it handed over.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Ad;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Data;
using Xunit;

namespace Tests.Jobs
{
	public class ResultTest : GameTest
	{
		readonly List<SceneParam> _Loaded = new List<SceneParam>();

		public ResultTest()
		{
			BattleLog.Reset();
			Config.Reset();
			Managers();
			foreach (var name in new[] { "Lobby", "Top" }) { Host.RegisterScene(name, () => { }); }
		}

		/// <summary>The Result scene as its file makes it.</summary>
		Result Scene()
		{
			var lobby = ScriptableObject.CreateInstance<DataLobby>();
			// Coin limits by class: 100 for Beginner, 500 for Intermediate, none set for Master.
			lobby.Matching = new List<MatchingData> {
				new MatchingData { Class = MatchingClass.Beginner, CoinLimit = 100 },
				new MatchingData { Class = MatchingClass.Intermediate, CoinLimit = 500 },
				new MatchingData { Class = MatchingClass.Master } };
			var result = SceneRoot<Result>();
			var canvas = result.transform.Find("Canvas");
			Set(result, "_DataBattle", ScriptableObject.CreateInstance<DataBattle>());
			Set(result, "_DataLobby", lobby);
			// Each button is found under the canvas by name and stored in the field _Btn plus that
			// name.
			foreach (var name in new[] { "Lobby", "Top", "Video", "Skin" }) { Set(result, "_Btn" + name, Button(name, canvas)); }
			canvas.Find("Video").gameObject.AddComponent<Animator>();
			Set(result, "_TextScore", Text("Score", canvas));
			result.gameObject.SetActive(true);
			return result;
		}

		/// <summary>Watches the scenes loaded from now on, with what they are handed.</summary>
		void Watch()
		{
			((IObservable<SceneParam>)Get(SceneManager.Instance, "_StreamScene")).Where(x => x.Event == SceneEvent.Loaded).Subscribe(_Loaded.Add);
		}

		static Button Btn(Result result, string name) { return result.transform.Find("Canvas/" + name).GetComponent<Button>(); }

		[Fact]
		public void ResultCountsTheScoreUpDoublesItForAVideoAndGoesBackToTheLobbyOnce()
		{
			var save = SaveManager.Instance;
			// The player starts at 72 coins with a coin total of 62 in the Beginner class.
			save.Coin = 72;
			save.Game.BattleLog.CoinTotal = 62;
			BattleLog.TotalScore = 62;
			Config.SetRank(MatchingClass.Beginner);
			Result result = null;
			Host.RegisterScene("Result", () => result = Scene());
			SceneManager.Instance.Change("Result", true, null, 0.25f);
			Frames(3);
			Watch();
			var score = result.transform.Find("Canvas/Score").GetComponent<Text>();
			Assert.Equal("+0", score.text);
			Frames(60);
			// Within 60 frames the score counts up from +0 to +62, and the pending TotalScore is
			// cleared.
			Assert.Equal("+62", score.text);
			Assert.Equal(0, BattleLog.TotalScore);

			// The video doubles the score, 62 to 124. Coins go from 72 to 134 and the coin total
			// from 62 to 124.
			Click(Btn(result, "Video"));
			Assert.Equal("124", score.text);
			Assert.Equal((134, 124), (save.Coin, save.Game.BattleLog.CoinTotal));
			Assert.False(Btn(result, "Video").gameObject.activeSelf);

			// A second button pressed during the fade out changes nothing.
			Click(Btn(result, "Lobby"));
			Frames(2);
			Click(Btn(result, "Top"));
			Until(() => _Loaded.Count > 0, 60);
			Frames(30);
			Assert.Equal("Lobby", _Loaded[0].Name);
			Assert.Null(_Loaded[0].Param);
			Assert.Single(_Loaded);
			// The coin total of 124 is past Beginner's limit of 100, and the class is now
			// Intermediate.
			Assert.Equal(MatchingClass.Intermediate, Config.MatchingClass);
			Assert.False(AdRectangle.IsShown);
			NoErrors();
		}

		/// <summary>
		/// In local play Lobby goes to the local lobby as Both and Top goes to Top with no param.
		/// Skin goes to Top with the Customize scene type.
		/// </summary>
		[Theory]
		[InlineData("Lobby", "Lobby", "Both")]
		[InlineData("Top", "Top", null)]
		[InlineData("Skin", "Top", "Customize")]
		public void ResultRoutesToTheLocalLobbyTopOrCustomize(string button, string scene, string param)
		{
			Config.SetLocal("1234");
			var result = Scene();
			Watch();
			Frames(2);
			Click(Btn(result, button));
			Until(() => _Loaded.Count > 0, 60);

			var p = _Loaded[0].Param;
			Assert.Equal(scene, _Loaded[0].Name);
			// The param is either a local SceneParam holding a connect type or a Top.SceneParam
			// naming a scene type.
			Assert.Equal(param, p == null ? null : p is UnityGame.App.Scene.Local.SceneParam l ? l.ConnectType.ToString() : ((Top.SceneParam)p).SceneType.Name);
			NoErrors();
		}
	}
}
