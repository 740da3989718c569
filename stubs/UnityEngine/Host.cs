// Stand-in only (no Unity counterpart): the host that drives the engine stand-in frame by frame (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> All = new List<GameObject>();   // scene objects, in creation order
		internal static int Suspend;                // > 0: objects being made (scene build, clone) get no messages yet
		internal static SceneData ActiveScene;
		internal static SceneData BuildingScene;
		internal static SceneData DontDestroyScene;
		internal static readonly List<SceneData> Loaded = new List<SceneData>();
		static readonly Dictionary<string, Action> _Builders = new Dictionary<string, Action>();
		static readonly List<Func<bool>> _Pending = new List<Func<bool>>();
		static readonly List<Object> _ToDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> _Delayed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> _Methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// Exceptions thrown by messages and coroutines (Unity logs them and goes on); cleared by Reset.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static event Action Ticking;
		public static event Action Resetting;

		static Host() { Clear(); }

		//--- frame loop
		public static void Steps(int frames, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) Step(deltaTime);
		}
		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Input.Latch();
			var ops = _Pending.ToArray();
			_Pending.Clear();
			foreach (var op in ops) if (!op()) _Pending.Add(op);
			RunStarts();
			// FixedUpdate runs exactly once per Step with that step's deltaTime, and not at all
			// when deltaTime is zero; Unity runs it on its fixed timestep, zero or more times per
			// frame.
			if (Time.deltaTime > 0f)
			{
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.deltaTime);
			}
			Broadcast("Update");
			Coroutine.RunAll(false);
			if (Ticking != null) foreach (Action a in Ticking.GetInvocationList()) Guard(a);
			Broadcast("LateUpdate");
			Coroutine.RunAll(true);
			for (int i = _Delayed.Count - 1; i >= 0; i--)
			{
				if (Time.time < _Delayed[i].Value) continue;
				_ToDestroy.Add(_Delayed[i].Key);
				_Delayed.RemoveAt(i);
			}
			while (_ToDestroy.Count > 0)
			{
				var list = _ToDestroy.ToArray();
				_ToDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var mb in Behaviours())
				{
					if (!mb._Running || mb._Started) continue;
					mb._Started = any = true;
					Call(mb, "Start", null);
				}
				if (!any) return;
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in All.ToArray())
			{
				if (!go.IsLive) continue;
				foreach (var c in go._Components) if (c is MonoBehaviour mb) list.Add(mb);
			}
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (var mb in Behaviours()) if (mb._Running && mb._Started) Call(mb, message, null);
		}

		public static void SendToAll(string message, params object[] args)
		{
			foreach (var mb in Behaviours()) if (mb._Running) Call(mb, message, args ?? new object[0]);
		}

		//--- messages: found by name on the object's type (any visibility, base types included)
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			MethodInfo found;
			if (_Methods.TryGetValue(key, out found)) return found;
			for (var t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length == argc) { found = m; break; }
				}
			}
			_Methods[key] = found;
			return found;
		}

		internal static object Call(object target, string name, object[] args)
		{
			var m = FindMethod(target.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return null;
			try
			{
				var r = m.Invoke(target, args);
				var routine = r as IEnumerator;
				if (routine != null && target is MonoBehaviour mb && mb._GameObject.IsLive) mb.StartCoroutine(routine);
				return r;
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return null;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		//--- lifecycle: Awake once when first live, OnEnable/OnDisable as (active and enabled) changes
		internal static void Refresh(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || Suspend > 0 || mb._Destroyed) return;
			var go = mb._GameObject;
			if (go.IsLive && !mb._Awoken)
			{
				mb._Awoken = true;
				Call(mb, "Awake", null);
			}
			bool want = mb._Awoken && mb._Enabled && go.IsLive && !mb._Destroyed;
			if (want && !mb._Running)
			{
				mb._Running = true;
				Call(mb, "OnEnable", null);
			}
			else if (!want && mb._Running)
			{
				mb._Running = false;
				Call(mb, "OnDisable", null);
			}
			if (!go.IsLive) Coroutine.StopAll(mb);
		}

		internal static void RefreshTree(Transform t)
		{
			if (Suspend > 0) return;
			foreach (var c in t.gameObject._Components.ToArray()) Refresh(c);
			foreach (var child in t._Children.ToArray()) RefreshTree(child);
		}

		static void Subtree(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (var child in t._Children) Subtree(child, list);
		}

		internal static void MakeAsset(GameObject go)
		{
			var list = new List<GameObject>();
			Subtree(go.transform, list);
			foreach (var g in list)
			{
				g._IsAsset = true;
				All.Remove(g);
				foreach (var c in g._Components)
				{
					if (!(c is MonoBehaviour mb)) continue;
					mb._Running = false;
					Coroutine.StopAll(mb);
				}
			}
		}

		//--- destroy
		internal static void QueueDestroy(Object o, float t)
		{
			if (t > 0f) _Delayed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
			else if (!_ToDestroy.Contains(o)) _ToDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o._Destroyed) return;
			if (o is GameObject go) DestroyTree(go);
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (o is Component c)
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb._Running)
				{
					mb._Running = false;
					Call(mb, "OnDisable", null);
				}
				if (mb != null)
				{
					Coroutine.StopAll(mb);
					if (mb._Awoken) Call(mb, "OnDestroy", null);
				}
				c._Destroyed = true;
				c._GameObject._Components.Remove(c);
			}
			else o._Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			if (go._Dying) return;
			var list = new List<GameObject>();
			Subtree(go.transform, list);
			foreach (var g in list) g._Dying = true;
			foreach (var g in list)
			{
				foreach (var c in g._Components.ToArray())
				{
					if (c is MonoBehaviour mb && mb._Running)
					{
						mb._Running = false;
						Call(mb, "OnDisable", null);
					}
				}
			}
			foreach (var g in list)
			{
				foreach (var c in g._Components.ToArray())
				{
					if (!(c is MonoBehaviour mb)) continue;
					Coroutine.StopAll(mb);
					if (mb._Awoken) Call(mb, "OnDestroy", null);
				}
			}
			var parent = go.transform._Parent;
			if (!ReferenceEquals(parent, null)) parent._Children.Remove(go.transform);
			foreach (var g in list)
			{
				g._Destroyed = true;
				foreach (var c in g._Components) c._Destroyed = true;
			}
			All.RemoveAll(g => g._Destroyed);
		}

		//--- finding
		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (var go in All.ToArray())
			{
				if (!go.IsLive) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go._Components.ToArray()) if (!c._Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		//--- scenes
		internal static SceneData NewObjectScene { get { return BuildingScene ?? ActiveScene; } }

		public static void RegisterScene(string name, Action build) { _Builders[name] = build; }

		// Runs at the start of the next Step (returns false to wait another frame).
		internal static void Post(Func<bool> op) { _Pending.Add(op); }

		internal static SceneData LoadNow(string name, LoadSceneMode mode)
		{
			var scene = new SceneData(name);
			if (mode == LoadSceneMode.Single)
			{
				ActiveScene = scene;
				foreach (var s in Loaded.ToArray()) UnloadNow(s);
			}
			Loaded.Add(scene);
			Action build;
			if (_Builders.TryGetValue(name, out build))
			{
				var prev = BuildingScene;
				BuildingScene = scene;
				Suspend++;
				try { build(); }
				finally
				{
					Suspend--;
					BuildingScene = prev;
				}
				if (Suspend == 0) foreach (var go in All.ToArray()) if (ReferenceEquals(go.transform._Parent, null)) RefreshTree(go.transform);
			}
			return scene;
		}

		internal static void UnloadNow(SceneData scene)
		{
			if (!Loaded.Remove(scene)) return;
			scene.Loaded = false;
			foreach (var go in All.ToArray())
			{
				if (ReferenceEquals(go.transform._Parent, null) && go._Scene == scene) DestroyTree(go);
			}
			if (ActiveScene == scene)
			{
				if (Loaded.Count == 0) Loaded.Add(new SceneData(""));
				ActiveScene = Loaded[0];
			}
		}

		//--- input
		public static void SetMouse(bool pressed, Vector3 position) { Input.Set(pressed, position); }

		//--- reset
		public static void Reset()
		{
			// As when the app quits: what is left gets OnDisable and OnDestroy.
			_Pending.Clear();
			foreach (var go in All.ToArray())
			{
				if (ReferenceEquals(go.transform._Parent, null) && !go._Dying) DestroyTree(go);
			}
			Clear();
			Resetting?.Invoke();
		}

		static void Clear()
		{
			All.Clear();
			_Pending.Clear();
			_ToDestroy.Clear();
			_Delayed.Clear();
			_Builders.Clear();
			Exceptions.Clear();
			Suspend = 0;
			BuildingScene = null;
			Loaded.Clear();
			ActiveScene = new SceneData("");
			Loaded.Add(ActiveScene);
			DontDestroyScene = new SceneData("DontDestroyOnLoad");
			Coroutine.Clear();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			Resources.Reset();
			LayerMask.Reset();
			Debug.Reset();
			Physics.Reset();
		}
	}
}
