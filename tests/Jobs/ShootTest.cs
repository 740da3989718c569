using System.Linq;
using UnityEngine;
using UnityGame.App;
using UnityGame.App.Action;
using Xunit;
using Shell = UnityGame.App.Action.Shell.Shell;

namespace Tests.Jobs
{
	public class ShootTest : GameTest
	{
		static readonly Vector3 Screen = new Vector3(300, 500, 0);

		static int Hp(Component c) { return (int)Get(c.GetComponent<Vitality>(), "_Vitality"); }

		static Shell[] Shells() { return Object.FindObjectsOfType<Shell>(); }

		[Fact]
		public void ATapFiresAShellThatHitsAndTheAvatarTurnsAndKicks()
		{
			var m = SoloMatch.Play(blockHp: 2);
			var provider = m.Player.GetComponent<Provider>();
			var weapon = provider.Avatar.Weapon.transform;
			Tap(Screen);
			Tap(Screen);                                    // within the shell interval: no shot
			Assert.Single(Shells());
			Assert.Equal(2, provider.StreamAvatarDirection.Value);   // posed facing right
			Assert.True(weapon.localEulerAngles.z > 8f, "the weapon kicks");

			Until(() => Shells().Length == 0, 30);          // over the bridge zone, into the block
			var block = m.Blocks.Single(b => b.transform.position.x == 3);
			Assert.Equal(1, Hp(block));
			Assert.True(block.gameObject.activeSelf);
			Assert.Equal(3, Hp(m.Ability));                 // its own player is never hit
			Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), x => x.name == "Fx0(Clone)");  // the shell-hit effect
			Frames(10);
			Assert.Equal(7f, weapon.localEulerAngles.z, 2); // back to the right-facing pose
			NoErrors();
		}

		[Fact]
		public void HoldingFiresAtTheShellInterval()
		{
			var m = SoloMatch.Play(blockHp: 5);
			Host.SetMouse(true, Screen);
			Frames(75);                                     // 1.25 s: shots at 0.5 s and 1.0 s
			Host.SetMouse(false, Screen);
			Frames(30);
			Assert.Equal(3, Hp(m.Blocks.Single(b => b.transform.position.x == 3)));
		}

		[Fact]
		public void AShellEndsWhenItsLifeIsOver()
		{
			var m = SoloMatch.Play();
			Tap(Screen);                                    // breaks the block at (3, 1)
			Frames(30);
			Tap(Screen);                                    // 0.4 s of life reach x = 3.5
			Frames(25);
			Assert.Empty(Shells());
			var far = m.Blocks.Single(b => b.transform.position.x == 5);
			Assert.True(far.gameObject.activeSelf);
			Assert.Equal(1, Hp(far));
		}
	}
}
