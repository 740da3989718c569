/*
 * Tests the free camera, which drags only after a death is reported to the Judge and stays within
 * the stage's camera range, and the sub camera, which takes its position and size from the stage
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGame.App.Action.Camera;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Touch;
using UniRx;
using Xunit;

namespace Tests.Jobs
{
	public class CameraTest : GameTest
	{
		static DataStage Stages()
		{
			var data = ScriptableObject.CreateInstance<DataStage>();
			data.StageData = new List<StageData>
			{
				new StageData { No = 1 },
				new StageData { No = 2, CameraRange = new CameraRangeData { Min = new Vector3(-2, 0, -3), Max = new Vector3(2, 0, 3) },
					SubCamera = new SubCameraData { Pos = new Vector3(3, 50, -4), Size = 6 } },
			};
			return data;
		}

		static void Drag(Vector3 from, Vector3 to, int frames)
		{
			// One step with the button down at from starts the touch; each frame then held at to
			// counts as a drag.
			Host.SetMouse(true, from); Host.Step();
			Host.SetMouse(true, to); Frames(frames);
			Host.SetMouse(false, to); Host.Step();
		}

		[Fact]
		public void TheFreeCameraDragsOnlyAfterDeathWithinTheStageRangeAndTheSubCameraTakesTheStagesView()
		{
			Config.StageId = 2;
			var judge = Make("Judge");
			judge.tag = "Judge";
			Add<Judge>(judge);
			var free = Make("Camera", null, typeof(TouchInput));
			free.transform.position = new Vector3(0, 10, 0);
			Add<Free>(free, "_DataStage", Stages());
			var sub = Make("SubCamera", null, typeof(Camera));
			sub.transform.position = new Vector3(0, 20, 0);
			Add<Sub>(sub, "_DataStage", Stages());
			Frames(1);
			// The sub camera takes the stage's x and z but keeps its own height, 20, rather than
			// the data's 50.
			Assert.Equal(new Vector3(3, 20, -4), sub.transform.position);
			Assert.Equal(6f, sub.GetComponent<Camera>().orthographicSize);

			// Alive, a drag leaves the camera; dead, each held frame moves it by the whole drag (1 unit) up to the range.
			Drag(new Vector3(500, 500), new Vector3(400, 500), 3);
			Assert.Equal(new Vector3(0, 10, 0), free.transform.position);
			judge.GetComponent<Judge>().DeadReq(1, 0).Subscribe(_ => { });
			Drag(new Vector3(500, 500), new Vector3(400, 500), 1);
			Assert.Equal(new Vector3(1, 10, 0), free.transform.position);
			// This drag is +1 x and +2 z per frame; four frames would reach (5, 10, 8), which is
			// clamped to the range's max x of 2 and z of 3.
			Drag(new Vector3(500, 500), new Vector3(400, 300), 4);
			Assert.Equal(new Vector3(2, 10, 3), free.transform.position);
			// Config is static, so the stage is set back for other tests.
			Config.StageId = 0;
			NoErrors();
		}
	}
}
