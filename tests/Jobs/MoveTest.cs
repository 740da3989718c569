using UnityEngine;
using UnityGame.App;
using UnityGame.App.Action.Player;
using Animator = UnityGame.App.Action.Player.Animator;
using Xunit;

namespace Tests.Jobs
{
	public class MoveTest : GameTest
	{
		[Fact]
		public void SwipesMoveThePlayerTurnAtOpenCellsAndWallsStopIt()
		{
			var m = SoloMatch.Build(SoloMatch.Floor, 1, 0);
			SoloMatch.SwipeTo(Vector3.right);                 // during the countdown: ignored
			Until(() => m.Playing, 400);
			Frames(30);
			Assert.Equal(new Vector3(1.5f, 0, 1.5f), m.Pos);

			SoloMatch.SwipeTo(Vector3.forward);               // up the open column x = 1
			Frames(20);
			SoloMatch.SwipeTo(Vector3.right);                 // (2, 2) is a wall: kept for (2, 3)
			Frames(40);
			Assert.True(m.Player.transform.Find("Glide2(Clone)").gameObject.activeSelf, "the trail to the right shows");
			m.UntilStill();

			Assert.Equal(new Vector2Int(5, 3), m.Cell);     // stopped by the wall at x = 6
			Assert.InRange(m.Pos.z, 3.25f, 3.3f);           // turned once within a quarter of the centre
			Assert.Equal(90f, m.Player.GetComponent<Provider>().Rotation.eulerAngles.y, 1);
			NoErrors();
		}

		[Fact]
		public void AReverseSwipeTurnsBackAtOnceAnywhereInACell()
		{
			var m = SoloMatch.Play();
			SoloMatch.SwipeTo(Vector3.right);
			Frames(8);
			Assert.True(m.Pos.x > 1.8f);                    // past the turning band of cell 1
			SoloMatch.SwipeTo(-Vector3.right);
			Assert.True(m.Player.GetComponent<Rigidbody>().velocity.x < 0);
			m.UntilStill();
			Assert.Equal(1.25f, m.Pos.x, 3);                // against the wall at x = 1
		}

		[Fact]
		public void TheGroundUnderThePlayerDoesNotStopIt()
		{
			var m = SoloMatch.Play();
			SoloMatch.SwipeTo(Vector3.right);
			var ground = Make("Ground", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
			ground.center = new Vector3(3, -0.45f, 2);      // 0.05 into the moving player's feet
			ground.size = new Vector3(10, 1, 10);
			m.UntilStill();
			Assert.Equal(new Vector2Int(2, 1), m.Cell);     // stopped by the block at (3, 1) only
		}

		[Fact]
		public void ARivalsCopyWithNoAnimatorTurnsToTheDirectionItsOwnerSends()
		{
			SoloMatch.Build(SoloMatch.Floor, 1, 0);
			var rival = LobbyScenes.InRoom(1)[0];
			var prefab = Resources.Load<GameObject>("Player");
			Set(prefab.GetComponent<Animator>(), "_Animator", null);
			prefab.GetComponent<PhotonView>().ownerId = rival.ID;
			var copy = Object.Instantiate(prefab, null);
			LobbyScenes.Rpc<Actor>(copy.transform, 0, 2, 1, 1, 0, 0);
			Frames(2);
			LobbyScenes.Stream(copy.GetComponent<Animator>(), Vector3.right, 2f);
			Assert.Equal(2, copy.GetComponent<Provider>().StreamAvatarDirection.Value);
			NoErrors();
		}
	}
}
