// Stand-in for Unity's UnityEngine.Resources (registered assets, text files under Resources/, blank art; see README).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _Registered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> _Made = new Dictionary<(string, Type), Object>();

		/// Stand-in: keeps asset under path (a GameObject leaves the scene and becomes a prefab).
		public static void Register(string path, Object asset)
		{
			_Registered[path] = asset;
			if (asset is GameObject go) Host.MakeAsset(go);
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (_Registered.TryGetValue(path, out o))
			{
				if (type.IsInstanceOfType(o)) return o;
				return o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
			}
			if (_Made.TryGetValue((path, type), out o)) return o;
			// A path with no registered asset still gives a new blank object for sprites, clips,
			// materials and other art types, where Unity's Resources.Load gives null when no asset
			// is at the path.
			if (type.IsAssignableFrom(typeof(TextAsset))) o = LoadText(path);
			else if (IsArt(type)) o = (Object)Activator.CreateInstance(type);
			if (o == null) return null;
			o.name = Path.GetFileName(path);
			_Made[(path, type)] = o;
			return o;
		}

		static TextAsset LoadText(string path)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			var dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) return null;
			var found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
			if (found.Length == 0) return null;
			Array.Sort(found, StringComparer.Ordinal);
			return new TextAsset(File.ReadAllBytes(found[0]));
		}

		// Art the tests do not make (sprites, clips, materials, fonts...): a blank object of the asked type.
		static bool IsArt(Type type)
		{
			return type.Assembly == typeof(Object).Assembly && !type.IsAbstract && type != typeof(Object)
				&& !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
				&& !typeof(ScriptableObject).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest(path, type);
			Host.Post(() => { var a = r.asset; r.Complete(); return true; });
			return r;
		}


		internal static void Reset()
		{
			_Registered.Clear();
			_Made.Clear();
		}
	}
}
