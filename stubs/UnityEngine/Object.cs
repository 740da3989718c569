// Stand-in for Unity's UnityEngine.Object (destroyed objects equal null; Instantiate clones a tree; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Destroyed objects compare equal to null, and Destroy is queued through Host. Instantiate
	/// rebuilds a GameObject tree while Host.Suspend holds back messages, copies component fields
	/// with references inside the tree remapped, then sends Awake and OnEnable through RefreshTree.
	/// </summary>
	public class Object
	{
		static int _NextId;
		int _Id = ++_NextId;
		string _Name = "";
		internal bool _Destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return _Name; }
		internal virtual void SetName(string value) { _Name = value; }

		public int GetInstanceID() { return _Id; }
		public override int GetHashCode() { return _Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		//--- destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Host.QueueDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (!IsNull(go)) go.transform.root.gameObject._Scene = Host.DontDestroyScene;
		}

		//--- find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Host.FindAll(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in Host.FindAll(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		//--- instantiate
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var root = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (ReferenceEquals(root, null))
			{
				// An asset (ScriptableObject, Material, ...): a new object of the type with its fields copied.
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy._Name = original._Name + "(Clone)";
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				return copy;
			}
			GameObject clone;
			Host.Suspend++;
			try
			{
				clone = CopyTree(root, map);
				clone.name = root.name + "(Clone)";
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
				}
				if (!ReferenceEquals(root.transform._Parent, null))
				{
					clone.transform.position = root.transform.position;
					clone.transform.rotation = root.transform.rotation;
				}
				if (!ReferenceEquals(parent, null)) clone.transform.SetParent(parent, worldStays);
				if (position.HasValue)
				{
					clone.transform.position = position.Value;
					clone.transform.rotation = rotation;
				}
			}
			finally { Host.Suspend--; }
			Host.RefreshTree(clone.transform);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name);
			if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
			dst._ActiveSelf = src._ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.transform] = dst.transform;
			src.transform.CopyTo(dst.transform);
			foreach (var c in src._Components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n)._Enabled = b._Enabled;
				dst.Attach(n);
				map[c] = n;
			}
			foreach (var child in src.transform._Children)
			{
				var cc = CopyTree(child.gameObject, map);
				cc.transform.SetParent(dst.transform, false);
			}
			return dst;
		}

		//--- serialized field copy (Unity's rules: public or [SerializeField], not [NonSerialized], of serializable types)
		static readonly Assembly _Stubs = typeof(Object).Assembly;

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) break;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					// The stand-ins keep their state in private fields: all of them count as serialized.
					if (t.Assembly != _Stubs && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					object value;
					if (CopyValue(f.FieldType, f.GetValue(src), map, depth, out value)) f.SetValue(dst, value);
				}
			}
		}

		static bool CopyValue(Type type, object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (depth > 10 || IsEvent(type)) return false;
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object m;
				if (v != null && map.TryGetValue((Object)v, out m)) result = m;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			Type elem = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
				: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (elem != null)
			{
				if (v == null) return true;
				var src = (IList)v;
				IList dst = type.IsArray ? Array.CreateInstance(elem, src.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < src.Count; i++)
				{
					object e;
					if (!CopyValue(elem, src[i], map, depth + 1, out e)) return false;
					if (type.IsArray) dst[i] = e; else dst.Add(e);
				}
				result = dst;
				return true;
			}
			var asm = type.Assembly.GetName().Name;
			bool framework = asm.StartsWith("System") || asm.StartsWith("Microsoft") || asm == "netstandard";
			if (type.IsValueType && (framework || type.Assembly == _Stubs)) return true;
			if (framework || !type.IsDefined(typeof(SerializableAttribute), false) || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return false;
			// A null field stays null in the clone, while Unity's serializer gives a field of a
			// custom serializable class a new instance.
			if (v == null) return true;
			// The copy keeps the value's runtime type; Unity serializes such a field by its
			// declared type, so a derived instance becomes the base class.
			var copy = RuntimeHelpers.GetUninitializedObject(v.GetType());
			var ctor = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null && !type.IsValueType) ctor.Invoke(copy, null);
			CopyFields(v, copy, map, depth + 1);
			result = copy;
			return true;
		}

		static bool IsEvent(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events" && t.IsClass) return true;
			return false;
		}
	}
}
