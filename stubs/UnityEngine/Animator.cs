// Stand-in for Unity's UnityEngine.Animator (no clips: records the parameters it is given; see README).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> _Params = new Dictionary<int, object>();

		public float speed { get; set; } = 1f;

		// A stable id per name (FNV-1a).
		public static int StringToHash(string name)
		{
			unchecked {
				uint h = 2166136261;
				foreach (char c in name) { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}

		public void SetInteger(int id, int value) { _Params[id] = value; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public int GetInteger(int id) { return Get<int>(id); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public void SetBool(int id, bool value) { _Params[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetFloat(int id, float value) { _Params[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public float GetFloat(int id) { return Get<float>(id); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		// A trigger stays set (GetBool reads it) until Rebind; no state machine consumes it.
		public void SetTrigger(string name) { _Params[StringToHash(name)] = true; }
		// Back to the start: every parameter to its default.
		public void Rebind() { _Params.Clear(); }

		T Get<T>(int id)
		{
			object v;
			return _Params.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}
	}
}
