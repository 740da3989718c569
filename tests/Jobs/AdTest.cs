/*
 * Tests the ads run through the game's managers: a free-coin button that plays one video for a
 * double tap and pays coins that outlast a rebuild of the managers, a banner that the Setting
 * scene shows and Game hides, and interstitials counted over visits. Each test sets DataSystem
 * values in code, runs frames and reads the ad logs and SaveManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Ad;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Data;
using Xunit;
using Interstitial = UnityGame.App.Presenter.AdInterstitial;

namespace Tests.Jobs
{
	public class AdTest : ManagerScenes
	{
		[Fact]
		public void AVideoGivesFreeCoinsOnceATapAndScenesShowOrHideTheBanner()
		{
			Mgr = Managers();
			var data = ScriptableObject.CreateInstance<DataSystem>();
			data.FreeCoinAmount = 50;
			var button = Label(Button("FreeCoin"));
			Add<FreeCoin>(button.gameObject, "_DataSystem", data);
			Frames(2);
			Assert.Equal("Watch a video\n+50 coins", button.GetComponentInChildren<Text>().text);
			Assert.True(button.interactable);
			// The second click comes before any frame runs, yet only one Show is logged.
			Click(button);
			Click(button);
			Frames(2);
			Assert.Equal(new[] { "Show" }, AdVideo.Log);
			Object.Destroy(Mgr);
			Frames(1);
			Managers();
			Assert.Equal(50, SaveManager.Instance.Coin);

			SceneRoot<Setting>().gameObject.SetActive(true);
			Frames(2);
			Assert.True(AdBanner.IsShown);
			Make("Judge", null, typeof(Judge)).tag = "Judge";
			SceneRoot<Game>().gameObject.SetActive(true);
			Frames(2);
			Assert.False(AdBanner.IsShown);
			NoErrors();
		}

		[Theory]
		[InlineData(3, 2, 0)]
		[InlineData(3, 3, 1)]
		[InlineData(3, 7, 2)]
		[InlineData(1, 2, 2)]
		public void AnInterstitialShowsOnceEveryIntervalOfVisits(int interval, int visits, int shows)
		{
			Managers();
			var data = ScriptableObject.CreateInstance<DataSystem>();
			data.AdInterstitialInterval = interval;
			for (var i = 0; i < visits; i++)
			{
				Add<Interstitial>(Make("Visit" + i), "_DataSystem", data);
				Frames(1);
			}
			Assert.Equal(shows, AdInterstitial.Log.Count);
			// With interval 3 over 7 visits there are 2 shows, and the counter is left at 7 % 3 =
			// 1; with interval 1 every visit shows and the counter stays 0.
			Assert.Equal(visits % interval, SaveManager.Instance.Game.Ad.InterstitialCount);
			NoErrors();
		}
	}
}
