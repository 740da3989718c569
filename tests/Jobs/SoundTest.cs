/*
 * Tests that each scene's BGM component starts its track, that a stage design picks the battle
 * track, and that SE and BGM play only while the settings allow them. The test also checks that a
 * saved BGM-off setting holds after the managers are rebuilt.
 */
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Utility;
using Xunit;

namespace Tests.Jobs
{
	public class SoundTest : ManagerScenes
	{
		[Fact]
		public void SoundPlaysEachScenesBgmAndTheStageDesignsAndSeAsTheSettingsAllow()
		{
			SoundManagers();
			var sound = SoundManager.Instance;
			Add<PlayBgm>(Make("Top"), "_Bgm", SoundManager.Bgm.Top);
			Frames(70);
			Assert.Equal(new[] { "Top" }, Sounds(true));
			// With DesignId 2, PlayGameSound plays Battle3, replacing Top only after 90 frames.
			Config.DesignId = 2;
			Make("Game", null, typeof(PlayGameSound));
			Frames(30);
			Assert.Equal(new[] { "Top" }, Sounds(true));
			Frames(60);
			Assert.Equal(new[] { "Battle3" }, Sounds(true));
			sound.StopBgm(SoundManager.Bgm.Top);
			sound.PlaySe(SoundManager.Se.Block);
			sound.PlaySe(SoundManager.Se.Item);
			Frames(2);
			Assert.Equal(new[] { "Battle3" }, Sounds(true));
			Assert.Equal(new[] { "Block", "Item" }, Sounds());

			sound.SetSoundSetting(false, false);
			// With SE off, PlaySe returns -1 and plays nothing.
			Assert.Equal(-1, sound.PlaySe(SoundManager.Se.Kill));
			Add<PlayBgm>(Make("Result"), "_Bgm", SoundManager.Bgm.Result1);
			Frames(2);
			Assert.Empty(Sounds(true));
			Assert.Empty(Sounds());
			sound.SetSoundSetting(true, true);
			Frames(2);
			Assert.Equal(new[] { "Result1" }, Sounds(true));

			// The saved BGM-off setting must take effect in the recreated managers, so Top stays
			// silent while SE still plays.
			SaveManager.Instance.Config.IsBgm = false;
			SaveManager.Instance.Save();
			UnityEngine.Object.Destroy(Mgr);
			Frames(1);
			SoundManagers();
			Add<PlayBgm>(Make("Top"), "_Bgm", SoundManager.Bgm.Top);
			SoundManager.Instance.PlaySe(SoundManager.Se.Decide);
			Frames(2);
			Assert.Empty(Sounds(true));
			Assert.Equal(new[] { "Decide" }, Sounds());
			NoErrors();
		}
	}
}
