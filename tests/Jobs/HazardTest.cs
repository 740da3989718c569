/*
 * Plays stage hazards on small hand-built grids with real physics frames. A warp pad moves a body
 * to the other pad, turning it if there is a way out, and does nothing once broken. A cliff kills.
 * A bridge turns on a timer and falls once no floor is left around it. Sudden death drops crushing
 * blocks on the open cells until a second before time runs out. Each test sets up managers,
 * registers gimmick prefabs under their floor-code names, and builds the stage before placing
 * bodies. Deaths and turns are gathered through the components' observable streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.App.Action.Object;
using UnityGame.App.Action.Player;
using UnityGame.App.Network;
using UnityGame.Data;
using Xunit;
using static Tests.StageScenes;

namespace Tests.Jobs
{
	public class HazardTest : GameTest
	{
		/// <summary>
		/// Floor codes as FloorData reads them: normal, fixed block, warp, cliff and bridge.
		/// </summary>
		const int N = 0, F = 1, W = 100, C = 101, B = 102;

		/// <summary>
		/// xUnit makes a new instance for each test, so Config is reset before every one.
		/// </summary>
		public HazardTest() { Config.Reset(); }

		[Fact]
		public void AWarpCarriesThePlayerOutThroughItsOnlyExitAndACliffKillsIt()
		{
			Managers();
			WarpPad("Gimmick/100");
			Gimmick("Gimmick/101", typeof(Cliff));
			// The body starts in row 1 moving +x onto the pad at x = 1 and is carried to the pad
			// at x = 3. Of that pad's neighbours, only the cell at x = 2 is normal floor, and the
			// test expects a single turn to −x.
			Stage(StageData(
				new[] { N, N, N, F, N },
				new[] { N, W, N, W, C },
				new[] { N, N, N, F, N }));
			var player = Body(new Vector3(0.5f, 0f, 1.5f), 3, typeof(Warper));
			var turns = new List<Vector3>();
			((IChanger)player.GetComponent<Warper>()).OnChanger().Subscribe(turns.Add);
			var dead = new List<VitalityParam>();
			player.GetComponent<IVitality>().OnDestroy().Subscribe(dead.Add);
			Frames(2);

			player.GetComponent<Rigidbody>().velocity = new Vector3(2f, 0f, 0f);
			Until(() => player.transform.position.x > 3f, 60);
			// 3.5 is the centre of the far pad's cell.
			Assert.Equal(3.5f, player.transform.position.x, 1);
			Assert.Equal(1.5f, player.transform.position.z, 1);
			Assert.Equal(new[] { new Vector3(-1f, 0f, 0f) }, turns);
			Assert.Empty(dead);

			// After the warp the body must die within 60 frames, and only once.
			Until(() => dead.Count > 0, 60);
			Assert.Single(dead);
			NoErrors();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AWarpWithNoExitKeepsTheFacingAndABrokenPadCarriesNobody(bool broken)
		{
			Managers();
			WarpPad("Gimmick/100");
			// The body moves +z from (0, 0) onto the pad at (0, 1). The far pad at (2, 1) has
			// fixed blocks on all four sides, so the body arrives there unturned.
			Stage(StageData(
				new[] { N, F, F, F },
				new[] { W, F, W, F },
				new[] { N, F, F, F }));
			var player = Body(new Vector3(0.5f, 0f, 0.5f), 3, typeof(Warper));
			var turns = new List<Vector3>();
			((IChanger)player.GetComponent<Warper>()).OnChanger().Subscribe(turns.Add);
			Frames(2);
			if (broken)
			{
				// A sudden-death block lands on the far pad.
				UnityEngine.Object.Instantiate(DropBlock(), new Vector3(2f, 0f, 1f), Quaternion.identity);
				// The dropped block breaks after about a second, and 70 frames gives it time to
				// break the far pad first.
				Frames(70);
			}

			player.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 2f);
			Frames(40);
			// Broken, the body stays in column 0 at x 0.5; otherwise it ends on the far pad at
			// 2.5.
			Assert.Equal(broken ? 0.5f : 2.5f, player.transform.position.x, 2);
			Assert.Empty(turns);
			NoErrors();
		}

		[Fact]
		public void ABridgeTurnsEveryFiveSecondsAndCollapsesOnceNoFloorIsLeftAround()
		{
			Managers();
			var sprites = new[] { new Sprite(), new Sprite() };
			var prefab = Prefab("Gimmick/102", typeof(Rigidbody), typeof(BoxCollider));
			prefab.GetComponent<Rigidbody>().isKinematic = true;
			var dead = prefab.GetComponent<BoxCollider>();
			dead.isTrigger = true;
			// The dead trigger starts off. The fall checked at the end needs it active once the
			// bridge has collapsed.
			dead.enabled = false;
			var root = Make("Root", prefab.transform, typeof(BoxCollider));
			Make("Image", root.transform, typeof(SpriteRenderer));
			Add<Bridge>(prefab, "_Root", root, "_Dead", dead, "_SpriteBridge", sprites);
			var data = StageData(new[] { N, N, N }, new[] { N, B, N }, new[] { N, N, N });
			var stage = Stage(data);
			var start = StartTime(data);
			Frames(2);
			var turned = UnityEngine.Object.FindObjectOfType<Bridge>().transform.Find("Root");

			// The wait starts from the match start time, since the bridge's first turn is expected
			// 5 s after it and checked half a second later.
			Until(() => start() >= 0 && Time.time >= start() + 5.5f);
			Assert.Equal(90f, turned.localEulerAngles.y, 1);
			Assert.Same(sprites[0], turned.GetComponentInChildren<SpriteRenderer>().sprite);
			Assert.True(turned.GetComponent<Collider>().enabled);
			// Each turn switches between 90° and 0° and between the two sprites.
			Frames(300);
			Assert.Equal(0f, turned.localEulerAngles.y, 1);
			Assert.Same(sprites[1], turned.GetComponentInChildren<SpriteRenderer>().sprite);

			var floor = stage.Floor;
			// Three of the bridge's four neighbours stop being floor, and the bridge must hold.
			// The fourth, at (1, 2), makes it turn to Cliff.
			floor.SetNo(1, 0, FloorData.FloorNo.Break);
			floor.SetNo(0, 1, FloorData.FloorNo.Cliff);
			floor.SetNo(2, 1, FloorData.FloorNo.FixedBlock);
			Frames(2);
			Assert.Equal(FloorData.FloorNo.Bridge, floor.GetNo(1, 1));
			floor.SetNo(1, 2, FloorData.FloorNo.Break);
			Frames(2);
			Assert.Equal(FloorData.FloorNo.Cliff, floor.GetNo(1, 1));
			Assert.True(turned.gameObject.activeSelf, "it blinks first");
			Frames(120);
			Assert.False(turned.gameObject.activeSelf);
			// A body placed on the fallen bridge's cell must die at once.
			var player = Body(new Vector3(1.5f, 0f, 1.5f), 3);
			var falls = new List<VitalityParam>();
			player.GetComponent<IVitality>().OnDestroy().Subscribe(falls.Add);
			Frames(2);
			Assert.Single(falls);
			NoErrors();
		}

		[Fact]
		public void SuddenDeathDropsOneBlockOnEveryOpenCellOfAStageWithHolesFromTheStartToASecondBeforeTheEnd()
		{
			Managers();
			Prefab("Gimmick/101");
			// The open cells are the 14 holding 0 or 2. The -1 cell and the cliff get no block.
			var rows = new[] {
				new[] { N, -1, N, N },
				new[] { N, N, N, C },
				new[] { N, N, N, N },
				new[] { N, N, 2, N } };
			var data = StageData(rows);
			var stage = Stage(data);
			Make("Judge", null, typeof(PhotonView), typeof(Judge)).tag = "Judge";
			var start = StartTime(data);
			// The match lasts 20 s, so the last drop is expected near start + 19.
			var time = Add<GameTime>(new GameObject("GameTime"), "_GameSec", 20f);
			var closer = Add<SuddenDeath>(new GameObject("SuddenDeath"), "_DataStage", data, "_FixedBlock", DropBlock(), "_GameTime", time.gameObject);
			var crushed = Body(new Vector3(2.5f, 0f, 2.5f), 3);
			var dead = new List<VitalityParam>();
			crushed.GetComponent<IVitality>().OnDestroy().Subscribe(dead.Add);

			// Nothing falls during the countdown; the last block lands a second before the end.
			Until(() => start() >= 0);
			// Up to just before the start, no block may have been dropped.
			Until(() => Time.time >= start() - 0.05f);
			Assert.Equal(0, closer.transform.childCount);
			var last = 0f;
			var filled = 0;
			Until(() => {
				// Records when the count of dropped blocks last grew, to bound the time of the
				// final drop.
				if (closer.transform.childCount > filled) { filled = closer.transform.childCount; last = Time.time; }
				return Time.time >= start() + 20f;
			}, 1500);
			Assert.InRange(last, start() + 17.5f, start() + 19.1f);
			// Each drop is a child of the SuddenDeath object, and its cell is read from its
			// truncated position.
			var cells = closer.transform.Cast<Transform>().Select(b => ((int)b.position.x, (int)b.position.z)).OrderBy(c => c);
			var open = Enumerable.Range(0, 16).Select(i => (i % 4, i / 4)).Where(c => rows[c.Item2][c.Item1] == N || rows[c.Item2][c.Item1] == 2).ToList();
			Assert.Equal(open.OrderBy(c => c), cells);

			// Each block crushes a second after it lands, and breaks its floor.
			Frames(60);
			foreach (var (x, z) in open) { Assert.Equal(FloorData.FloorNo.Break, stage.Floor.GetNo(x, z)); }
			// The cliff cell keeps its code, since no block fell there.
			Assert.Equal(FloorData.FloorNo.Cliff, stage.Floor.GetNo(3, 1));
			// The body standing at (2, 2) is crushed once.
			Assert.Single(dead);
			NoErrors();
		}

		/// <summary>The block sudden death drops: it crushes after a second.</summary>
		static GameObject DropBlock()
		{
			// The prefab sudden death is given here, and also the block dropped on the warp pad.
			var go = Gimmick("FixedBlock", typeof(SpriteRenderer));
			Add<Break>(go, "_SpriteBreakDesign", new[] { new Sprite() });
			return go;
		}
	}
}
