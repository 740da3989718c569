// Stand-in for Unity's UnityEngine.Component (a part of a GameObject; see README).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _GameObject;

		/// <summary>
		/// Still answers after the component is destroyed, where Unity throws
		/// MissingReferenceException.
		/// </summary>
		public GameObject gameObject { get { return _GameObject; } }
		public Transform transform { get { return _GameObject._Transform; } }
		public bool CompareTag(string tag) { return _GameObject.CompareTag(tag); }
		internal override string GetName() { return _GameObject.name; }
		internal override void SetName(string value) { _GameObject.name = value; }

		public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }
	}
}
