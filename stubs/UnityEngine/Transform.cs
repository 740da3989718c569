// Stand-in for Unity's UnityEngine.Transform (the object tree with local/world position, rotation, scale; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _Parent;
		internal readonly List<Transform> _Children = new List<Transform>();
		internal Vector3 _LocalPosition;
		Quaternion _LocalRotation = Quaternion.identity;
		Vector3 _LocalScale = Vector3.one;

		public virtual Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; } }
		public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; } }
		public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; } }
		public Vector3 localEulerAngles { get { return _LocalRotation.eulerAngles; } set { _LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return ReferenceEquals(_Parent, null) ? localPosition : _Parent.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(_Parent, null) ? value : _Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return ReferenceEquals(_Parent, null) ? _LocalRotation : _Parent.rotation * _LocalRotation; }
			set { _LocalRotation = ReferenceEquals(_Parent, null) ? value : Quaternion.Inverse(_Parent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return ReferenceEquals(_Parent, null) ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + _LocalRotation * Vector3.Scale(_LocalScale, p);
			return ReferenceEquals(_Parent, null) ? p : _Parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (!ReferenceEquals(_Parent, null)) p = _Parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(_LocalRotation) * (p - localPosition);
			return new Vector3(Div(p.x, _LocalScale.x), Div(p.y, _LocalScale.y), Div(p.z, _LocalScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 eulers) { _LocalRotation = _LocalRotation * Quaternion.Euler(eulers); }

		//--- tree
		public Transform parent { get { return _Parent; } set { SetParent(value, true); } }
		public Transform root
		{
			get
			{
				var t = this;
				while (!ReferenceEquals(t._Parent, null)) t = t._Parent;
				return t;
			}
		}
		public int childCount { get { return _Children.Count; } }
		public Transform GetChild(int index) { return _Children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _Parent)) return;
			for (var t = p; !ReferenceEquals(t, null); t = t._Parent) if (ReferenceEquals(t, this)) return;
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			var oldScene = root.gameObject._Scene;
			if (!ReferenceEquals(_Parent, null)) _Parent._Children.Remove(this);
			_Parent = p;
			if (ReferenceEquals(p, null)) gameObject._Scene = oldScene;
			else p._Children.Add(this);
			if (!ReferenceEquals(p, null) && p.gameObject._IsAsset && !gameObject._IsAsset) Host.MakeAsset(gameObject);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
				_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Host.RefreshTree(this);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform found = null;
				foreach (var c in t._Children) if (c.gameObject.name == part) { found = c; break; }
				if (ReferenceEquals(found, null)) return null;
				t = found;
			}
			return t;
		}

		List<Transform> Siblings { get { return ReferenceEquals(_Parent, null) ? null : _Parent._Children; } }
		public int GetSiblingIndex()
		{
			if (!ReferenceEquals(_Parent, null)) return _Parent._Children.IndexOf(this);
			var roots = gameObject.scene.GetRootGameObjects();
			return Array.IndexOf(roots, gameObject);
		}
		public void SetSiblingIndex(int index)
		{
			var s = Siblings;
			// A root object keeps its place here, while Unity also reorders the scene's root
			// objects.
			if (s == null) return;
			s.Remove(this);
			s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
		}

		public IEnumerator GetEnumerator() { return _Children.ToArray().GetEnumerator(); }

		// Copies the local values (Instantiate).
		internal virtual void CopyTo(Transform dst)
		{
			dst._LocalPosition = _LocalPosition;
			dst._LocalRotation = _LocalRotation;
			dst._LocalScale = _LocalScale;
		}

		// AddComponent<RectTransform> on a plain object: the RectTransform takes this one's place.
		internal void ReplaceWith(Transform t)
		{
			var go = gameObject;
			var lp = localPosition;
			CopyTo(t);
			t._GameObject = go;
			t._Parent = _Parent;
			t.localPosition = lp;
			if (!ReferenceEquals(_Parent, null)) _Parent._Children[_Parent._Children.IndexOf(this)] = t;
			foreach (var c in _Children) { c._Parent = t; t._Children.Add(c); }
			_Children.Clear();
			go._Components[go._Components.IndexOf(this)] = t;
			go._Transform = t;
			_Destroyed = true;
		}
	}
}
