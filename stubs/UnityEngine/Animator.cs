// Stand-in for Unity's UnityEngine.Animator (no clips and no state machine: parameters change nothing; see README).

namespace UnityEngine
{
	public class Animator : Behaviour
	{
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

		public void SetInteger(int id, int value) { }
		public void SetBool(int id, bool value) { }
		public void SetTrigger(string name) { }
		public void Rebind() { }
	}
}
