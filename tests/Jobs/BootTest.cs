/*
 * Starts the game from an Init object with the managers running, and checks that it loads Top,
 * starts the SDK stubs in order and asks for notifications.
 */
using UnityEngine;
using UnityGame.App.Scene;
using Xunit;

namespace Tests.Jobs
{
	public class BootTest : GameTest
	{
		[Fact]
		public void InitStartsTheSdksAsksForNotificationsAndLoadsTop()
		{
			Managers();
			Make("Init", null, typeof(Init));
			Frames(2);
			Assert.Equal("Top", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(new[] { "InitPlugin", "startApplication", "startSession" }, IgaworksUnityAOS.IgaworksUnityPluginAOS.Log);
			Assert.Contains("PermitNotification", Plugins.Log);
			Assert.Single(Tenjin.Log);
			Assert.True(UnityGame.App.Manager.SaveManager.Instance != null, "the managers live across the load");
			NoErrors();
		}
	}
}
