using UnityEngine;
using UnityGame.Utility;
using Xunit;

namespace Tests.Jobs
{
	public class ReminderTest : GameTest
	{
		[Fact]
		public void PausingSendsTheReminderAndResumingCancelsItAcrossSceneLoads()
		{
			// The scene names the reminder's text; any key of the text table serves here.
			Add<LocalNotificationController>(Make("Reminder"), "_MessageId", "Review1");
			Frames(1);
			UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
			Frames(2);
			Host.SendToAll("OnApplicationPause", true);
			Host.SendToAll("OnApplicationPause", false);
			Assert.Equal(new[]
			{
				"CancelLocalNotification 1",
				"SendLocalNotification 0 1 UnityGame Are you enjoying the game? 1",
				"CancelLocalNotification 1",
			}, Plugins.Log);
			NoErrors();
		}
	}
}
