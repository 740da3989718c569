/*
 * Checks two development helpers: the Logger, which shows timestamped lines on a Text, with
 * BlockInfo, which lists the active blocks' positions; and the avatar test scene, which builds a
 * body and a weapon from data on a canvas and an actor. Both are wired by field name, and NoErrors
 * closes each test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action.Object;
using UnityGame.Data;
using UnityGame.Develop;
using Xunit;
using static Tests.CustomizeScenes;
using Logger = UnityGame.Develop.Logger;

namespace Tests.Jobs
{
	public class DevelopTest : GameTest
	{
		[Fact]
		public void TheLoggerShowsItsLinesAndBlockInfoListsTheActiveBlocks()
		{
			// This line is logged before any Logger exists. The pattern expects it before the
			// later line, each with a bracketed prefix, so earlier lines are kept and shown once a
			// Logger joins.
			Logger.Log("before the screen");
			var text = Text("Log");
			Add<Logger>(Make("Logger"), "_Text", text);
			Logger.Log("joined");
			Assert.Matches(@"\[[^\]]+\] before the screen\n\[[^\]]+\] joined\n$", text.text);

			var stage = Make("Stage").AddComponent<BlockInfo>();
			foreach (var at in new[] { new Vector3(1, 0, 2), new Vector3(3.5f, 0, -4), new Vector3(7, 0, 7) })
			{
				var block = Make("Block", stage.transform);
				block.transform.position = at;
				Add<Block>(block, "_Mesh", Make("Mesh", block.transform, typeof(SpriteRenderer)), "_SpriteDesign", new[] { new Sprite() });
			}
			// The third block is deactivated, and only the first two positions are expected.
			// Output is private, so it is called through reflection and its result is read from
			// the last logged message.
			stage.transform.GetChild(2).gameObject.SetActive(false);
			typeof(BlockInfo).GetMethod("Output", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(stage, null);
			Assert.Equal("    - {x: 1, y: 0, z: 2}\n    - {x: 3.5, y: 0, z: -4}\n", Debug.Logged.Last());
			NoErrors();
		}

		[Fact]
		public void TheAvatarTestShowsTheChosenPartsOnItsCanvasAndActorWithTheMuzzleFlashPlaced()
		{
			var data = ScriptableObject.CreateInstance<DataAvatar>();
			data.AvatarData = new List<AvatarAsset>
			{
				Asset(AvatarParts.Character, 2, P(ParameterType.Offset, DirectionType.Side, 0.1f, 0.1f, AvatarParts.Weapon, 3)),
				Asset(AvatarParts.Weapon, 3, P(ParameterType.Effect, DirectionType.Side, 0.5f, 0.2f)),
			};
			Art("Character/2");
			Art("Weapon/3");
			var tester = Make("AvatarTest");
			// The tester stays inactive until both components are added and wired.
			tester.SetActive(false);
			var canvas = Make("Canvas", tester.transform, typeof(RectTransform), typeof(Canvas));
			var actor = Make("Actor", tester.transform, typeof(Provider));
			var flash = Make("Effect", actor.transform, typeof(SpriteRenderer));
			// The expected flash position sums the weapon's effect offset and the body's weapon
			// offset, then scales by 2: (0.5 + 0.1, 0.2 + 0.1) × 2 = (1.2, 0.6), with x negated.
			Add<AvatarTestActor>(actor, "_DataAvatar", data, "_DirIndex", 3, "_Dir", Vector3.right, "_Scaling", 2f);
			Add<AvatarTest>(tester, "_DataAvatar", data, "_AvatarCanvas", canvas.transform, "_BodyNo", 2, "_WeaponNo", 3);
			tester.SetActive(true);
			Frames(3);

			// The first two Images under the canvas are named after the chosen body and weapon
			// assets, in that order.
			Assert.Equal(new[] { "Character/2", "Weapon/3" }, canvas.GetComponentsInChildren<Image>().Select(x => x.name).Take(2));
			// The mirrored side: the weapon's flash offset and the body's weapon offset, x turned, at the actor's scale.
			Assert.Equal(-1.2f, flash.transform.localPosition.x, 4);
			Assert.Equal(0.6f, flash.transform.localPosition.y, 4);
			Assert.True(flash.GetComponent<SpriteRenderer>().enabled);
			NoErrors();
		}
	}
}
