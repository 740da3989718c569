// Stand-in for Unity's UnityEngine.SceneManagement (scenes made by builders registered with Host.RegisterScene; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		static int _NextHandle;
		public readonly string Name;
		public readonly int Handle = ++_NextHandle;
		public bool Loaded = true;
		public SceneData(string name) { Name = name; }
	}

	public struct Scene : IEquatable<Scene>
	{
		internal SceneData _Data;
		internal Scene(SceneData data) { _Data = data; }

		public string name { get { return _Data?.Name; } }
		public bool isLoaded { get { return _Data != null && _Data.Loaded; } }
		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in Host.All)
			{
				if (!go._Dying && ReferenceEquals(go.transform.parent, null) && go._Scene == _Data) list.Add(go);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Scenes compare by their data here and no == operator is defined, while Unity's Scene
		/// also has == and != on its handle.
		/// </summary>
		public bool Equals(Scene other) { return _Data == other._Data; }
		public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
		public override int GetHashCode() { return _Data == null ? 0 : _Data.Handle; }
	}

	public static class SceneManager
	{
		public static int sceneCount { get { return Host.Loaded.Count; } }
		public static Scene GetActiveScene() { return new Scene(Host.ActiveScene); }
		public static Scene GetSceneByName(string name)
		{
			foreach (var s in Host.Loaded) if (s.Name == name) return new Scene(s);
			return default(Scene);
		}

		// Loads at the start of the next frame, as Unity does.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			Host.Post(() =>
			{
				if (!op.allowSceneActivation) return false;
				Host.LoadNow(sceneName, mode);
				op.Complete();
				return true;
			});
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.isLoaded) return null;
			var op = new AsyncOperation();
			Host.Post(() =>
			{
				Host.UnloadNow(scene._Data);
				op.Complete();
				return true;
			});
			return op;
		}
	}
}
