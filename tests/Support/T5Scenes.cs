using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.App.Action.Object;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Utility;

namespace Tests
{
	/// <summary>Scene pieces of the stage, the players and the match end (jobs 12 to 15).</summary>
	public static class T5Scenes
	{
		/// <summary>A time the scene wires in: the start time Standby gives Bridge, or the end time SuddenDeath gets.</summary>
		public class Clock : MonoBehaviour, IObservableEx<float>
		{
			public readonly Subject<float> Time = new Subject<float>();
			IObservable<float> IObservableEx<float>.OnStream() { return Time; }
		}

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
