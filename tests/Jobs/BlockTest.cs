/*
 * Plays a solo match and checks how the stage is placed from its data and how a tapped shot breaks
 * a block: which objects and cells change, which stay, and the effect and sound. The second test
 * shows that a cell already set to Break keeps that value.
 */
using System.Linq;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Data;
using Xunit;
using FloorNo = UnityGame.Data.FloorData.FloorNo;

namespace Tests.Jobs
{
	public class BlockTest : GameTest
	{
		[Fact]
		public void TheStageIsPlacedAndAShotBlockTurnsItsCellToNormal()
		{
			var m = SoloMatch.Play();
			var stage = m.Stage.transform.Cast<Transform>().ToList();
			Assert.Equal(new[] { "Basic(Clone)", "Stage/Basic/DesignGrass(Clone)", "Gimmick/102(Clone)" }, stage.Take(3).Select(t => t.name));
			// Objects sit on cell corners; the break effect checked below is at the centre of cell
			// (3, 1), raised 0.3.
			Assert.Equal(new Vector3(2, 0, 1), stage[2].position);
			// blocks go to the cells in row order by view id, whatever their order in the scene
			Assert.Equal(new[] { 1, 2 }, m.Blocks.OrderBy(b => b.transform.position.x).Select(b => b.GetComponent<PhotonView>().viewID));
			Assert.Equal(new[] { 3f, 5f }, m.Blocks.Where(b => b.IsActivated).Select(b => b.transform.position.x).OrderBy(x => x));
			var walls = stage.Where(t => t.name == "FixedBlock").ToList();
			Assert.Equal(22, walls.Count);
			// Positions are cast to ints to read the floor map by x and z.
			Assert.All(walls, t => Assert.Equal(FloorNo.FixedBlock, m.Stage.Floor.GetNo((int)t.position.x, (int)t.position.z)));
			Assert.False(m.FixedBlocks.transform.GetChild(0).gameObject.activeSelf);   // the spare stays hidden

			// This tap's shot hits the block on cell (3, 1), Blocks[1]; the 25 frames let it land.
			Tap(new Vector3(300, 500, 0));
			Frames(25);
			Assert.False(m.Blocks[1].gameObject.activeSelf);
			Assert.Equal(FloorNo.Normal, m.Stage.Floor.GetNo(3, 1));
			Assert.Equal(new Vector3(3.5f, 0.3f, 1.5f), Object.FindObjectsOfType<ParticleSystem>().Single(x => x.name == "Fx1(Clone)").transform.position);
			Assert.True(SoloMatch.Sounding(SoundManager.Se.Block));
			// every block hears the break; only the one it names goes
			Assert.True(m.Blocks[0].gameObject.activeSelf);
			Assert.Equal(FloorNo.Block, m.Stage.Floor.GetNo(5, 1));
			Assert.Equal(FloorNo.Block, m.Data.StageData[0].Floor.GetNo(3, 1));          // the asset is left as it was
			NoErrors();
		}

		[Fact]
		public void ABrokenBlockLeavesACellThatIsNoLongerABlockAsItIs()
		{
			var m = SoloMatch.Play();
			// Set before the shot, so the break finds the cell no longer a Block.
			m.Stage.Floor.SetNo(3, 1, FloorNo.Break);
			Tap(new Vector3(300, 500, 0));
			Frames(25);
			Assert.False(m.Blocks[1].gameObject.activeSelf);
			Assert.Equal(FloorNo.Break, m.Stage.Floor.GetNo(3, 1));
		}
	}
}
