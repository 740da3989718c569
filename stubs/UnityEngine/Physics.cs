// Stand-in for Unity's physics (Rigidbody, Collider, BoxCollider, Collision): bodies move by velocity, boxes overlap (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		internal bool Dynamic { get { return !isKinematic; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; !ReferenceEquals(t, null); t = t._Parent)
				{
					var rb = t.gameObject.GetComponent(typeof(Rigidbody));
					if (!ReferenceEquals(rb, null)) return (Rigidbody)rb;
				}
				return null;
			}
		}

		internal virtual Vector3 Center { get { return Vector3.zero; } }
		internal virtual Vector3 Size { get { return Vector3.one; } }

		// The world box: the axis-aligned bounds of the local box's corners.
		internal void WorldBox(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			var h = Size * 0.5f;
			for (int i = 0; i < 8; i++)
			{
				var p = transform.TransformPoint(Center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 Center { get { return center; } }
		internal override Vector3 Size { get { return size; } }
	}

	public struct ContactPoint
	{
		/// <summary>
		/// Only the normal is kept here, while Unity's ContactPoint also gives the point and both
		/// colliders.
		/// </summary>
		public Vector3 normal { get; internal set; }
	}

	// What one side is told about a collision: a contact whose normal points at this side.
	public class Collision
	{
		/// <summary>
		/// Only contacts is set here, while Unity's Collision also carries the other collider, its
		/// game object, its rigidbody and the relative velocity.
		/// </summary>
		public ContactPoint[] contacts { get; internal set; }
	}

	public static class Physics
	{
		sealed class Contact
		{
			public Collider A, B;
			public bool Trigger;
			public Vector3 Normal;    // Normal points from B to A
		}

		static Dictionary<(int, int), Contact> _Contacts = new Dictionary<(int, int), Contact>();
		const float Skin = 1e-4f;

		// One FixedUpdate's physics: bodies move, pushed out of solid boxes, then the contact messages go.
		internal static void Simulate(float dt)
		{
			var colliders = new List<Collider>();
			foreach (var o in Host.FindAll(typeof(Component)))
			{
				// Bodies move only by their velocity here, with no gravity, drag or mass, unlike
				// Unity, where a non-kinematic body with useGravity, which is on by default, also
				// falls.
				if (o is Rigidbody rb && rb.Dynamic) rb.position += rb.velocity * dt;
				if (o is Collider c && c.enabled) colliders.Add(c);
			}
			var now = new Dictionary<(int, int), Contact>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var contact = Touch(colliders[i], colliders[j]);
					if (contact != null) now[(contact.A.GetInstanceID(), contact.B.GetInstanceID())] = contact;
				}
			}
			var before = _Contacts;
			_Contacts = now;
			foreach (var pair in now) Tell(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
			foreach (var pair in before)
			{
				var c = pair.Value;
				if (now.ContainsKey(pair.Key) || !Alive(c.A) || !Alive(c.B)) continue;
				Tell(c, "Exit");
			}
		}

		static bool Alive(Collider c) { return c && c.enabled && c.gameObject.IsLive; }

		static Contact Touch(Collider a, Collider b)
		{
			if (a.GetInstanceID() > b.GetInstanceID()) { var t = a; a = b; b = t; }
			var ra = a.attachedRigidbody;
			var rb = b.attachedRigidbody;
			if (ReferenceEquals(ra, null) && ReferenceEquals(rb, null)) return null;
			if (ReferenceEquals(ra, rb)) return null;
			bool trigger = a.isTrigger || b.isTrigger;
			bool da = !ReferenceEquals(ra, null) && ra.Dynamic, db = !ReferenceEquals(rb, null) && rb.Dynamic;
			if (!trigger && !da && !db) return null;
			Vector3 amin, amax, bmin, bmax;
			a.WorldBox(out amin, out amax);
			b.WorldBox(out bmin, out bmax);
			var lo = new Vector3(Math.Max(amin.x, bmin.x), Math.Max(amin.y, bmin.y), Math.Max(amin.z, bmin.z));
			var hi = new Vector3(Math.Min(amax.x, bmax.x), Math.Min(amax.y, bmax.y), Math.Min(amax.z, bmax.z));
			var depth = hi - lo;
			if (depth.x <= Skin || depth.y <= Skin || depth.z <= Skin) return null;
			// The axis of least overlap parts them; the normal points from b to a.
			int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
			var normal = Vector3.zero;
			normal[axis] = (amin[axis] + amax[axis]) >= (bmin[axis] + bmax[axis]) ? 1f : -1f;
			var contact = new Contact { A = a, B = b, Trigger = trigger, Normal = normal };
			if (!trigger)
			{
				float share = da && db ? 0.5f : 1f;
				if (da) PushOut(ra, normal * (depth[axis] * share));
				if (db) PushOut(rb, normal * (-depth[axis] * share));
			}
			return contact;
		}

		static void PushOut(Rigidbody rb, Vector3 move)
		{
			rb.position += move;
			var v = rb.velocity;
			var n = move.normalized;
			float into = Vector3.Dot(v, n);
			// Only the velocity into the other box is removed, with no friction, which Unity's
			// solver applies from the colliders' physic materials.
			if (into < 0f) rb.velocity = v - n * into;
		}

		static void Tell(Contact c, string phase)
		{
			if (c.Trigger)
			{
				Send(c.A, "OnTrigger" + phase, c.B);
				Send(c.B, "OnTrigger" + phase, c.A);
				return;
			}
			Send(c.A, "OnCollision" + phase, new Collision
			{
				contacts = new[] { new ContactPoint { normal = c.Normal } }
			});
			Send(c.B, "OnCollision" + phase, new Collision
			{
				contacts = new[] { new ContactPoint { normal = -c.Normal } }
			});
		}

		// To the collider's object and, when it is elsewhere, to its rigidbody's object.
		static void Send(Collider self, string message, object arg)
		{
			var go = self.gameObject;
			var rb = self.attachedRigidbody;
			foreach (var target in ReferenceEquals(rb, null) || rb.gameObject == go ? new[] { go } : new[] { go, rb.gameObject })
			{
				if (!target.IsLive) continue;
				foreach (var comp in target._Components.ToArray())
				{
					if (comp is MonoBehaviour mb && mb._Awoken && !mb._Destroyed) Host.Call(mb, message, new[] { arg });
				}
			}
		}

		internal static void Reset() { _Contacts.Clear(); }
	}
}
