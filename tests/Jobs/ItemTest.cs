/*
 * Plays solo matches to check item pickups and power-ups. Items hide under breakable blocks, show
 * up when those break, and go to the first player whose request the master accepts. Each pickup
 * raises a stat by a step up to a cap, and a star or a skull changes stats or controls for a
 * while. Give reproduces the master's setup and hand-over RPC without a second client. Stat maps
 * each item type to the value it changes, and HudOf makes the HUD text that shows pickup counts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Object;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;
using Hud = UnityGame.App.Action.Presenter.Ability;

namespace Tests.Jobs
{
	public class ItemTest : GameTest
	{
		/// <summary>
		/// The screen point tapped to act in every test.
		/// </summary>
		static readonly Vector3 Screen = new Vector3(300, 500, 0);

		/// <summary>
		/// Each Ability presenter shows the pickup count and cap for its own item type, such as
		/// 1/2.
		/// </summary>
		static Text HudOf(ItemType type)
		{
			var text = Text("Hud" + type);
			Add<Hud>(text.gameObject, "_ItemType", type, "_Text", text);
			return text;
		}

		/// What the master does: an item set up for this player shows up where the player stands.
		static void Give(SoloMatch m, ItemType type)
		{
			// The setup with -1 is followed by the RPC that hands the item to player 1 at the
			// player's cell, and then two frames pass for it to apply.
			m.Items[0].Setup(type, -1);
			m.Items[0].GetComponent<RPCReceiver>().OnReceiveRPC(typeof(Item).ToString(), new object[] { 1, m.Pos });
			Frames(2);
		}

		static float Stat(SoloMatch m, ItemType type)
		{
			switch (type)
			{
				case ItemType.MoveUp: return m.Ability.MoveSpeed;
				case ItemType.ShellLifeUp: return m.Ability.ShellLife;
				case ItemType.ShellNumUp: return m.Ability.ShellInterval;
				case ItemType.AttackUp: return m.Ability.Damage;
				// Vitality is read from the component's private field through reflection.
				default: return (int)Get(m.Player.GetComponent<Vitality>(), "_Vitality");
			}
		}

		[Fact]
		public void ItemsAppearFromBrokenBlocksAndGoToTheFirstTaker()
		{
			var m = SoloMatch.Play(null, 1, 2, new ItemSetData { Type = ItemType.MoveUp, Num = 1 }, new ItemSetData { Type = ItemType.AttackUp, Num = 1 });
			var huds = new[] { HudOf(ItemType.MoveUp), HudOf(ItemType.AttackUp) };
			// The item hidden under the block with view id 1 lies on the player's path to the
			// right.
			var near = m.Items.Single(x => x.BlockViewID == 1);             // under the block at (3, 1)
			var far = m.Items.Single(x => x.BlockViewID == 2);
			Assert.Equal(new[] { ItemType.MoveUp, ItemType.AttackUp }, m.Items.Select(x => x.ItemType).OrderBy(x => x));
			Assert.False(near.transform.GetChild(0).gameObject.activeSelf);

			// The tap and 25 frames break the near block, which reveals the item's child.
			Tap(Screen);
			Frames(25);
			Assert.Equal(new Vector3(3.5f, 0, 1.5f), near.transform.position);
			Assert.True(near.transform.GetChild(0).gameObject.activeSelf);
			SoloMatch.SwipeTo(Vector3.right);                                 // over it, up to the block at (5, 1)
			m.UntilStill();
			Assert.False(near.transform.GetChild(0).gameObject.activeSelf);
			Assert.True(SoloMatch.Sounding(SoundManager.Se.Item));

			Tap(Screen);
			Frames(25);
			// another player's request reaches the master first
			far.GetComponent<RPCReceiver>().OnReceiveRPC(typeof(Item).ToString(), new object[] { 3, 2 });
			SoloMatch.SwipeTo(Vector3.right);
			m.UntilStill();
			Assert.Equal(new Vector2Int(5, 1), m.Cell);                     // walked over it for nothing

			// Which type hides under the near block is not fixed, so the checks branch on it.
			// MoveUp takes the base speed 2 to 2.5; AttackUp takes damage 1 to 2.
			var got = near.ItemType == ItemType.MoveUp ? 0 : 1;
			Assert.Equal("1/2", huds[got].text);
			Assert.Equal("0/2", huds[1 - got].text);
			Assert.Equal(got == 0 ? 2.5f : 2f, m.Ability.MoveSpeed);
			Assert.Equal(got == 1 ? 2 : 1, m.Ability.Damage);
			NoErrors();
		}

		[Theory]
		[InlineData(ItemType.MoveUp, 1, 2.5f)]
		[InlineData(ItemType.MoveUp, 3, 3f)]            // capped at Max
		[InlineData(ItemType.ShellLifeUp, 1, 0.6f)]
		[InlineData(ItemType.ShellNumUp, 3, 0.3f)]      // a falling stat stops at Max
		[InlineData(ItemType.AttackUp, 3, 3f)]
		[InlineData(ItemType.VitalUp, 2, 4f)]           // vitality up to its Max
		public void EachPowerUpAddsItsStepUpToItsCap(ItemType type, int count, float value)
		{
			var m = SoloMatch.Play(null, 1, 1);
			for (var i = 0; i < count; i++) { Give(m, type); }
			Assert.Equal(value, Stat(m, type), 3);
			// Param0 counts every pickup, including those past the cap.
			Assert.Equal(count, m.Ability.GetHudData(type).Param0);
		}

		[Fact]
		public void AStarGivesFullPowerForItsTimeAndEndsTheSkull()
		{
			var m = SoloMatch.Play(null, 1, 1);
			Give(m, ItemType.Skull);
			Give(m, ItemType.Star);
			// Under a star each stat moves from its base (2, 0.4, 0.5, 1) to its cap.
			Assert.Equal(new[] { 4f, 0.8f, 0.3f, 3f }, new[] { ItemType.MoveUp, ItemType.ShellLifeUp, ItemType.ShellNumUp, ItemType.AttackUp }.Select(x => Stat(m, x)));
			Assert.NotNull(m.Player.transform.Find("Star(Clone)"));
			Assert.Null(m.Player.transform.Find("Skull(Clone)"));
			Frames(60);
			Give(m, ItemType.Star);                     // a second star starts the 2 s again
			Frames(90);
			// 150 frames after the first star the boost remains, because the second star at frame
			// 60 restarted its timer; 40 frames later it has ended.
			Assert.Equal(4f, m.Ability.MoveSpeed);
			Frames(40);
			Assert.Equal(new[] { 2f, 0.4f, 0.5f, 1f }, new[] { ItemType.MoveUp, ItemType.ShellLifeUp, ItemType.ShellNumUp, ItemType.AttackUp }.Select(x => Stat(m, x)));
			Assert.Null(m.Player.transform.Find("Star(Clone)"));
			NoErrors();
		}

		[Fact]
		public void ASkullSlowsAndReversesTheSwipesForItsTime()
		{
			var m = SoloMatch.Play(null, 1, 1);
			Give(m, ItemType.Skull);
			Assert.All(m.Player.GetComponentsInChildren<SpriteRenderer>(), x => Assert.Equal(new Color(0.5f, 0, 1, 1), x.color));
			SoloMatch.SwipeTo(-Vector3.forward);
			Frames(10);
			// The skull reverses the backward swipe to +z and slows it to speed 1 from the normal
			// 2.
			Assert.Equal(new Vector3(0, 0, 1), m.Player.GetComponent<Rigidbody>().velocity);
			m.UntilStill();
			SoloMatch.SwipeTo(Vector3.right);             // the skull is over by now
			Frames(10);
			Assert.Equal(new Vector3(2, 0, 0), m.Player.GetComponent<Rigidbody>().velocity);
		}

		[Fact]
		public void TheSkullAndTheStarHideUnderFreeBlocksWhenFewAreLeft()
		{
			// The nine 2 cells are the breakable blocks.
			var floor = new[] { new[] { 1, 1, 1, 1, 1, 1 }, new[] { 1, 0, 2, 2, 2, 2 }, new[] { 2, 2, 2, 2, 2, 1 } };
			var m = SoloMatch.Play(floor, 1, 4, new ItemSetData { Type = ItemType.MoveUp, Num = 1 }, new ItemSetData { Type = ItemType.Star, Num = 1 }, new ItemSetData { Type = ItemType.Skull, Num = 1 });
			var star = m.Items.Single(x => x.ItemType == ItemType.Star);
			var skull = m.Items.Single(x => x.ItemType == ItemType.Skull);
			Assert.Equal(ItemType.None, m.Items[3].ItemType);          // three asked for, four to give
			// A free block is one still active and hiding no item.
			System.Func<Block, bool> free = b => b.IsActivated && m.Items.All(x => x.BlockViewID != b.GetComponent<PhotonView>().viewID);
			for (var live = 9; ; live--)
			{
				// The skull hides once at most 4 of the 9 blocks remain, and the star once at most
				// 3 remain.
				Assert.Equal(live <= 4, skull.BlockViewID > 0);            // at half of the 9 blocks
				Assert.Equal(live <= 3, star.BlockViewID > 0);             // at a third
				if (live == 3) { break; }
				((UnityGame.App.Action.Collision.ICollisionReceiver)m.Blocks.First(free).GetComponent<Vitality>()).OnHit(new UnityGame.App.Action.Collision.HitParam(1, 1));
				Frames(1);
			}
			// At the end, the three items are under three different blocks.
			Assert.Equal(3, m.Items.Where(x => x.BlockViewID > 0).Select(x => x.BlockViewID).Distinct().Count());
			Assert.All(new[] { star, skull }, x => Assert.True(m.Blocks.Single(b => b.GetComponent<PhotonView>().viewID == x.BlockViewID).IsActivated));
		}
	}
}
