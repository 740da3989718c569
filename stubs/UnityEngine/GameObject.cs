// Stand-in for Unity's UnityEngine.GameObject (components, active state, tags, layers; see README).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each object's components, active flag, tag, layer and scene; layer is a plain field
	/// that takes any int, where Unity only allows 0 to 31.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal Transform _Transform;
		internal readonly List<Component> _Components = new List<Component>();
		internal bool _ActiveSelf = true;
		internal bool _IsAsset;
		internal bool _Dying;
		internal SceneData _Scene;
		string _Tag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			_Scene = Host.NewObjectScene;
			Host.All.Add(this);
			Attach(new Transform());
		}

		public Transform transform { get { return _Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored, unlike Unity, whose tag setter throws for a tag that is not
		/// defined.
		/// </summary>
		public string tag { get { return _Tag; } set { _Tag = value; } }
		public bool CompareTag(string tag) { return _Tag == tag; }
		public Scene scene { get { return new Scene(transform.root.gameObject._Scene); } }

		public bool activeSelf { get { return _ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = _Transform; !ReferenceEquals(t, null); t = t._Parent) if (!t.gameObject._ActiveSelf) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (_ActiveSelf == value) return;
			_ActiveSelf = value;
			Host.RefreshTree(_Transform);
		}
		// Active, in a scene (not an asset), not destroyed: messages reach its components.
		internal bool IsLive { get { return !_Dying && !_Destroyed && !_IsAsset && activeInHierarchy; } }

		internal void Attach(Component c)
		{
			c._GameObject = this;
			if (c is Transform t) _Transform = t;
			_Components.Add(c);
		}

		//--- components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(_Transform is RectTransform)) _Transform.ReplaceWith(new RectTransform());
				return _Transform;
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && !ReferenceEquals(GetComponent(type), null)) return null;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (r.m_Type0 != null && ReferenceEquals(GetComponent(r.m_Type0), null)) AddComponent(r.m_Type0);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Host.Refresh(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in _Components) if (!c._Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			Collect(this, typeof(T), list);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectChildren(typeof(T), includeInactive, list, true);
			return list.Count > 0 ? list[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectChildren(typeof(T), includeInactive, list, false);
			return list.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = _Transform; !ReferenceEquals(t, null); t = t._Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponent(typeof(T));
				if (!ReferenceEquals(c, null)) return (T)(object)c;
			}
			return default(T);
		}

		static void Collect<T>(GameObject go, Type type, List<T> list)
		{
			foreach (var c in go._Components) if (!c._Destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
		}
		bool CollectChildren<T>(Type type, bool includeInactive, List<T> list, bool first)
		{
			if (!includeInactive && !activeInHierarchy) return false;
			Collect(this, type, list);
			if (first && list.Count > 0) return true;
			foreach (var child in _Transform._Children)
			{
				if (child.gameObject.CollectChildren(type, includeInactive, list, first)) return true;
			}
			return false;
		}

		//--- find
		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws.
			foreach (var go in Host.All.ToArray()) if (go.IsLive && go._Tag == tag) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}
}
