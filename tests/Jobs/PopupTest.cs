/*
 * Tests popups shown through UIManager. A MessagePopup fills its Left, Right and Center buttons
 * from a one- or two-button param and runs the chosen callback once. A UIBase popup opens after
 * its fade, and its decide, cancel and close buttons fire the PopupParam callbacks with their
 * sounds. Show opens only an active popup of the named type. The file also tests Review, which
 * asks the player after a first place and may open the store page, and Announcement, which reads
 * the NCMB Information class from a json file and either prompts an update or shows a flagged
 * notice once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NCMB;
using UnityEngine;
using UnityGame.Ad;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;
using Xunit;

namespace Tests.Jobs
{
	public class PopupTest : ManagerScenes
	{
		/// <summary>
		/// Button order for the label lists; a null label means that button is hidden.
		/// </summary>
		static readonly string[] Buttons = { "Left", "Right", "Center" };

		[Fact]
		public void AMessagePopupShowsItsTextAndButtonsAndRunsTheChosenOnce()
		{
			SoundManagers();
			var popup = Message();
			Frames(2);
			var picked = new List<string>();
			// The two text keys become the No and Yes labels on the Left and Right buttons.
			var two = MessagePopup.GetParamTwo("Leave the room?", "Common_No", "Common_Yes");
			two.Callback0 = () => picked.Add("no");
			two.Callback1 = () => picked.Add("yes");
			UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(two));
			Frames(30);
			Assert.Equal("Leave the room?", Shown(popup));
			Assert.Equal(new[] { "No", "Yes", null }, Buttons.Select(b => Shown(popup, b)));

			Click(Btn(popup, "Right"));
			// A second click on the closing popup adds nothing, so the callback and the Decide
			// sound each come once.
			Click(Btn(popup, "Right"));
			Frames(30);
			Assert.Equal(new[] { "yes" }, picked);
			Assert.False(IsOpen(popup));
			Assert.Equal(new[] { "Decide" }, Sounds());

			// A one-button param shows only the Center button, labelled OK.
			UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(MessagePopup.GetParamOne("Saved.")));
			Frames(30);
			Assert.Equal(new[] { null, null, "OK" }, Buttons.Select(b => Shown(popup, b)));
			Press(Btn(popup, "Center"));
			Assert.False(IsOpen(popup));
			NoErrors();
		}

		/// <summary>
		/// Decide and cancel each run their callback before close and play their sound. ButtonClose
		/// runs only close and plays nothing.
		/// </summary>
		[Theory]
		[InlineData("ButtonDecide", "open decide close", "Decide")]
		[InlineData("ButtonCancel", "open cancel close", "Cancel")]
		[InlineData("ButtonClose", "open close", null)]
		public void APopupOpensAfterItsFadeAndItsButtonDecidesCancelsOrClosesIt(string button, string calls, string se)
		{
			SoundManagers();
			var popup = Popup<UIBase>("ButtonDecide", "ButtonCancel", "ButtonClose");
			popup.gameObject.SetActive(true);
			var log = new List<string>();
			var param = new PopupParam().SetOpen(() => log.Add("open")).SetDecide(() => log.Add("decide"))
				.SetCancel(() => log.Add("cancel")).SetClose(() => log.Add("close"));
			// Show hands back the same param object it was given.
			Assert.Same(param, UIManager.Instance.Show("UIBase", param));
			Assert.True(IsOpen(popup) && UIBase.IsTransition);
			Assert.Empty(log);
			// This click falls in the opening transition and is ignored, so only open has run.
			Click(Btn(popup, button));
			Frames(30);
			Assert.Equal("open", string.Join(" ", log));

			Press(Btn(popup, button));
			Assert.Equal(calls, string.Join(" ", log));
			Assert.False(IsOpen(popup));
			Assert.Equal(se == null ? new string[0] : new[] { se }, Sounds());
			NoErrors();
		}

		[Fact]
		public void OnlyAnActivePopupOfTheNamedTypeOpens()
		{
			Mgr = Managers();
			var popup = Popup<UIBase>();
			popup.gameObject.SetActive(true);
			// Showing another name while the popup is active, then UIBase while it is inactive,
			// opens nothing.
			UIManager.Instance.Show("SettingName", null);
			popup.gameObject.SetActive(false);
			UIManager.Instance.Show("UIBase", null);
			popup.gameObject.SetActive(true);
			Frames(30);
			Assert.False(IsOpen(popup));
		}

		/// <summary>
		/// No leads to a thanks with one Center button and no store page. Yes asks for a rating,
		/// and its Right button opens the store review page through the plugin log.
		/// </summary>
		[Theory]
		[InlineData("Left", "Thank you! We will keep making the game better.", "Center", false)]
		[InlineData("Right", "Thank you! Would you rate the game in the store?", "Right", true)]
		public void AfterAFirstWinReviewAsksThePlayerAndMayOpenTheStorePage(string answer, string then, string next, bool store)
		{
			SoundManagers();
			var popup = Message();
			StartReview(1, 3, 1);
			Until(() => Shown(popup) == "Are you enjoying the game?");
			Assert.Equal(new[] { "No", "Yes", null }, Buttons.Select(b => Shown(popup, b)));
			// The rectangle ad is hidden while the review is asked and shown again once it closes.
			Assert.False(AdRectangle.IsShown);

			Press(Btn(popup, answer));
			Assert.Equal(then, Shown(popup));
			Press(Btn(popup, next));
			Assert.False(IsOpen(popup));
			Assert.True(AdRectangle.IsShown);
			Assert.Equal(store ? new[] { "ShowReviewPage YOUR_APP_STORE_ID" } : new string[0], Plugins.Log);
			NoErrors();
		}

		/// <summary>
		/// The rules below are Limit 10 with Count 1 and Limit 30 with Count 10. One battle with
		/// one win at rank 1 asks. Rank 2 does not ask. Five battles with two wins, 11 battles, and
		/// 31 battles do not ask. Thirty battles with ten wins ask.
		/// </summary>
		[Theory]
		[InlineData(1, 1, 1, true)]
		[InlineData(2, 1, 1, false)]
		[InlineData(1, 5, 2, false)]
		[InlineData(1, 11, 1, false)]
		[InlineData(1, 30, 10, true)]
		[InlineData(1, 31, 10, false)]
		public void ReviewAsksOnlyAfterAFirstPlaceWhenBattlesAreWithinALimitAndWinsMatchItsCount(int rank, int battles, int wins, bool asked)
		{
			Mgr = Managers();
			var popup = Message();
			StartReview(rank, battles, wins);
			Frames(30);
			Assert.Equal(asked, IsOpen(popup));
			NoErrors();
		}

		/// <summary>
		/// Sets the last ranking, the saved battle count and the first-place count, then builds a
		/// Review with two rules; creating it starts the check.
		/// </summary>
		void StartReview(int rank, int battles, int wins)
		{
			BattleLog.Ranking = rank;
			var log = SaveManager.Instance.Game.BattleLog;
			log.Count = battles;
			// Index 0 of RankCount counts first places.
			log.RankCount[0] = wins;
			var data = ScriptableObject.CreateInstance<DataSystem>();
			data.Reviews = new List<ReviewData> { new ReviewData { Limit = 10, Count = 1 }, new ReviewData { Limit = 30, Count = 10 } };
			Add<Review>(Make("Review"), "_DataSystem", data);
		}

		/// <summary>
		/// Version 2 prompts the update whatever infoAndroid is, and its OK opens the store
		/// listing. Version 1 shows infoText only when infoAndroid is true.
		/// </summary>
		[Theory]
		[InlineData(2, true, "A new version is out. Please update the app.")]
		[InlineData(2, false, "A new version is out. Please update the app.")]
		[InlineData(1, true, "Sale today!")]
		[InlineData(1, false, null)]
		public void AnnouncementPromptsAnUpdateForANewerVersionElseShowsAFlaggedNotice(int version, bool info, string shown)
		{
			Mgr = Managers();
			var popup = Message();
			// NCMBSettings must exist before Announcement fetches, as the next test shows.
			Make("NCMBSettings", null, typeof(NCMBSettings));
			Notice("[{\"verAndroid\": " + version + ", \"infoAndroid\": " + (info ? "true" : "false") + ", \"infoText\": \"Sale today!\"}]");
			Frames(30);
			Assert.Equal(shown, IsOpen(popup) ? Shown(popup) : null);
			if (shown != null)
			{
				Press(Btn(popup, "Center"));
				Assert.Equal(version > 1 ? new[] { "https://play.google.com/store/apps/details?id=com.example.unitygame" } : new string[0], Application.OpenedURLs);
			}
			NoErrors();
		}

		/// <summary>
		/// The first Announcement runs before NCMBSettings exists and the second finds no file. The
		/// third shows the notice. The fourth, after the notice was closed, shows nothing.
		/// </summary>
		[Fact]
		public void AnnouncementWaitsForNcmbRetriesAfterAFailedFetchAndShowsANoticeOncePerSession()
		{
			Mgr = Managers();
			var popup = Message();
			var sale = "[{\"verAndroid\": 1, \"infoAndroid\": true, \"infoText\": \"Sale today!\"}]";
			Notice(sale);
			Frames(30);
			Assert.False(IsOpen(popup), "NCMB is not started yet");
			Make("NCMBSettings", null, typeof(NCMBSettings));
			Notice(null);
			Frames(30);
			Assert.False(IsOpen(popup), "the fetch failed");
			Notice(sale);
			Frames(30);
			Assert.Equal("Sale today!", Shown(popup));
			Press(Btn(popup, "Center"));
			Notice(sale);
			Frames(30);
			Assert.False(IsOpen(popup));
			NoErrors();
		}

		/// <summary>The NCMB class Information holding json (none when null), then an Announcement starts.</summary>
		static void Notice(string json)
		{
			NCMBSettings.DataFolder = Application.persistentDataPath;
			var file = Path.Combine(NCMBSettings.DataFolder, "Information.json");
			if (json != null) { File.WriteAllText(file, json); }
			else { File.Delete(file); }
			// Each call makes a new Announcement, so each one starts a fresh fetch.
			Make("Announcement", null, typeof(Announcement));
		}
	}
}
