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
		public void SetBool(int id, bool value) { _Params[id] = value; }
		// A trigger stays set until Rebind; no state machine consumes it.
		public void SetTrigger(string name) { _Params[StringToHash(name)] = true; }
		// Back to the start: every parameter to its default.
		public void Rebind() { _Params.Clear(); }
	}
}
