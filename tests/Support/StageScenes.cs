using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Presenter;
using UnityGame.App.Action.Object;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Utility;

namespace Tests
{
	/// <summary>Scene pieces of the stage, the players and the match end.</summary>
	public static class StageScenes
	{
		/// <summary>The stage asset: rows of floor numbers, z from 0 up.</summary>
		public static DataStage StageData(params int[][] rows)
		{
			var data = ScriptableObject.CreateInstance<DataStage>();
			var basic = GameTest.Prefab("Basic");
			data.StageData = new List<StageData> { new StageData {
				No = Config.StageId,
				StageBasic = new StageBasicData { W = rows[0].Length, H = rows.Length, Prefab = basic },
				Floor = new FloorData { Value = rows.Select(r => new FloorData.FloorDataSub { Value = r.ToList() }).ToList() },
			} };
			return data;
		}

		/// <summary>The Stage object (tagged "Stage") and the "Warp" root its warp pads gather under.</summary>
		public static Stage Stage(DataStage data)
		{
			GameTest.Prefab("Stage/Basic/DesignGrass");
			new GameObject("Warps").tag = "Warp";
			var go = new GameObject("Stage") { tag = "Stage" };
			return GameTest.Add<Stage>(go, "_DataStage", data);
		}

		/// <summary>The Game scene's Standby (tagged "Standby"), the Player prefab it places and the Countdown (sprites Count0 to Count3).</summary>
		public static Standby Standby(DataStage data, out Countdown countdown)
		{
			GameTest.Prefab("Player", typeof(PhotonView), typeof(Provider));
			var go = GameTest.Make("Standby", null, typeof(PhotonView));
			go.tag = "Standby";
			var standby = GameTest.Add<Standby>(go, "_DataStage", data);
			go = GameTest.Make("Countdown");
			go.tag = "Canvas/Countdown";
			go.SetActive(false);
			GameTest.Make("Root", go.transform, typeof(CanvasGroup));
			countdown = GameTest.Add<Countdown>(go, "_Image", GameTest.Make("Image", go.transform, typeof(Image)).GetComponent<Image>(),
				"_Sprites", Enumerable.Range(0, 4).Select(i => new Sprite { name = "Count" + i }).ToArray());
			go.SetActive(true);
			return standby;
		}

		/// <summary>The match's start time once the Game scene's Standby has settled it, alone on a stage (one start).</summary>
		public static Func<float> StartTime(DataStage data)
		{
			data.StageData[0].StartSet = new List<StartSetData> { new StartSetData() };
			var start = -1f;
			((IObservableEx<float>)Standby(data, out _)).OnStream().Subscribe(x => start = x);
			return () => start;
		}

		/// <summary>A gimmick prefab filling its cell with a trigger box.</summary>
		public static GameObject Gimmick(string path, params Type[] components)
		{
			var go = GameTest.Prefab(path, typeof(Rigidbody), typeof(BoxCollider));
			go.GetComponent<Rigidbody>().isKinematic = true;
			var box = go.GetComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0.5f, 0f, 0.5f);
			box.size = new Vector3(0.8f, 1f, 0.8f);
			foreach (var c in components) { go.AddComponent(c); }
			return go;
		}

		public static GameObject WarpPad(string path)
		{
			var go = Gimmick(path);
			GameTest.Add<Warp>(go, "_SpriteWarp", go.AddComponent<SpriteRenderer>(), "_SpriteDesign", new[] { new Sprite() });
			return go;
		}

		/// <summary>A moving body with a view, vitality and the given parts (as the Player prefab has).</summary>
		public static GameObject Body(Vector3 at, int vitality, params Type[] parts)
		{
			var go = GameTest.Make("Player", null, typeof(PhotonView), typeof(RPCReceiver), typeof(Rigidbody), typeof(BoxCollider));
			go.transform.position = at;
			go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
			GameTest.Add<Vitality>(go, "_VitalityMax", vitality);
			foreach (var p in parts) { go.AddComponent(p); }
			return go;
		}

		/// <summary>Every RPC a receiver gets for the given class: what the network carries.</summary>
		public static List<object[]> Rpcs<T>(GameObject go)
		{
			var list = new List<object[]>();
			go.GetComponent<RPCReceiver>().ReceiveRPCAsObservable().Where(x => x.Param0 == typeof(T).ToString()).Subscribe(x => list.Add(x.Param1));
			return list;
		}
	}
}
