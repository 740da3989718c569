// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent: runtime listeners only; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// Listeners in the order added; Invoke calls a snapshot, so a listener may add or remove others.
	[Serializable]
	public abstract class UnityEventBase<TAction> where TAction : Delegate
	{
		readonly List<TAction> _Listeners = new List<TAction>();

		public void AddListener(TAction call) { _Listeners.Add(call); }
		public void RemoveListener(TAction call) { _Listeners.Remove(call); }
		public void RemoveAllListeners() { _Listeners.Clear(); }
		protected TAction[] Calls() { return _Listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke() { foreach (var c in Calls()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 arg0) { foreach (var c in Calls()) c(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
	{
		public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls()) c(arg0, arg1); }
	}
}
