/*
 * Unit tests of FloorData's grid. A cell is looked up by x within row y, and rows may differ in
 * length. Cell codes decide passability and sudden-death filling, and writes change only existing
 * cells.
 */
using System.Linq;
using UnityGame.Data;
using Xunit;
using FloorNo = UnityGame.Data.FloorData.FloorNo;

namespace Tests.Jobs
{
	public class FloorDataTest
	{
		// rows (y) of different lengths
		static FloorData Floor()
		{
			// Per the assertions: 0 Normal, 1 FixedBlock, 2 Block, 100 Warp, 101 Cliff, 102
			// Bridge, 200 Break.
			var rows = new[] { new[] { 0, 1, 2 }, new[] { 2, 100 }, new[] { 101, 102, 200, 2 } };
			return new FloorData { Value = rows.Select(r => new FloorData.FloorDataSub { Value = r.ToList() }).ToList() };
		}

		[Theory]
		[InlineData(0, 0, FloorNo.Normal, true)]
		[InlineData(1, 0, FloorNo.FixedBlock, false)]
		[InlineData(2, 0, FloorNo.Block, true)]
		[InlineData(1, 1, FloorNo.Warp, true)]
		[InlineData(0, 2, FloorNo.Cliff, false)]
		[InlineData(1, 2, FloorNo.Bridge, true)]
		[InlineData(2, 2, FloorNo.Break, false)]
		[InlineData(3, 2, FloorNo.Block, true)]
		[InlineData(2, 1, FloorNo.Invalid, false)]      // past the end of a short row
		[InlineData(-1, 0, FloorNo.Invalid, false)]
		[InlineData(0, 3, FloorNo.Invalid, false)]
		public void CellsAreLookedUpByRowAndOnlyFloorsArePassable(int x, int y, FloorNo no, bool valid)
		{
			var floor = Floor();
			// Out-of-range cells, including past the end of a short row, give Invalid instead of
			// throwing.
			Assert.Equal(no, floor.GetNo(x, y));
			Assert.Equal(valid, floor.IsValid(x, y));
		}

		[Theory]
		[InlineData(FloorNo.Normal, true)]
		[InlineData(FloorNo.Block, true)]
		[InlineData(FloorNo.Warp, true)]
		[InlineData(FloorNo.Bridge, false)]
		[InlineData(FloorNo.FixedBlock, false)]
		[InlineData(FloorNo.Cliff, false)]
		[InlineData(FloorNo.Break, false)]
		public void SuddenDeathFillsFloorBlockAndWarpCellsButNotBridges(FloorNo no, bool fills)
		{
			Assert.Equal(fills, FloorData.IsSuddenDeath(no));
		}

		[Fact]
		public void WritesInsideTheGridChangeItAndBlocksAreCounted()
		{
			var floor = Floor();
			// The Block cells are (2,0), (0,1) and (3,2). Clearing (2,0) leaves 2, since the two
			// out-of-range writes are dropped.
			Assert.Equal(3, floor.GetBlockNum());
			floor.SetNo(2, 0, FloorNo.Normal);
			floor.SetNo(2, 1, FloorNo.Block);               // outside the short row: ignored
			floor.SetNo(0, -1, FloorNo.Block);
			Assert.Equal(2, floor.GetBlockNum());
			// The short row is not extended by a write past its end.
			Assert.Equal(2, floor.Value[1].Value.Count);
			Assert.True(floor.IsValid(2, 0));
		}
	}
}
