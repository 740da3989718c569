// Stand-in for Unity's UnityEngine.EventSystems core (EventSystem, UIBehaviour, event data, ExecuteEvents; no raycasts).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	// Input goes nowhere while it is disabled: Host and tests read `enabled`; current is the first enabled one.
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _Systems = new List<EventSystem>();

		static EventSystem() { Host.Resetting += () => _Systems.Clear(); }

		public static EventSystem current { get { return _Systems.Count > 0 ? _Systems[0] : null; } }

		public int pixelDragThreshold { get; set; } = 10;

		protected override void OnEnable() { base.OnEnable(); _Systems.Add(this); }
		protected override void OnDisable() { _Systems.Remove(this); base.OnDisable(); }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		// Calls functor on each component of target that implements T (Behaviours only when active and enabled);
		// true when one did.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			var handlers = new List<T>();
			foreach (var c in target.GetComponents<Component>()) {
				var b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled)) handlers.Add((T)(object)c);
			}
			foreach (var h in handlers) functor(h, eventData);
			return handlers.Count > 0;
		}
	}
}
