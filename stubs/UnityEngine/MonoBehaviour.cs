// Stand-in for Unity's UnityEngine.MonoBehaviour (messages found by name; coroutines; see README).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _Awoken;
		internal bool _Started;
		internal bool _Running;   // OnEnable called and OnDisable not since

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!_GameObject.IsLive)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine._Owner, this)) routine.Stop(); }
	}
}
