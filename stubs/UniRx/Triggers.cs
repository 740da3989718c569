// Stand-in for UniRx.Triggers (Observable*Trigger components and their ...AsObservable extensions).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
	// One component per GameObject, added on demand: Unity's messages reach it by name and it raises a subject for
	// each. When the object is destroyed, OnDestroy fires, every stream completes and the AddTo disposables go.
	public sealed class ObservableTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		// Nothing here goes into a clone made by Instantiate.
		[NonSerialized] Subject<Unit> _Update, _LateUpdate, _FixedUpdate, _Enable, _Destroy;
		[NonSerialized] Subject<Collider> _TriggerEnter, _TriggerExit;
		[NonSerialized] Subject<Collision> _CollisionEnter, _CollisionStay;
		[NonSerialized] Subject<PointerEventData> _BeginDrag, _EndDrag;
		[NonSerialized] List<IDisposable> _Disposables;
		[NonSerialized] bool _Ended;

		internal static ObservableTrigger Get(GameObject gameObject)
		{
			var trigger = gameObject.GetComponent<ObservableTrigger>();
			return trigger != null ? trigger : gameObject.AddComponent<ObservableTrigger>();
		}

		internal IObservable<T> Stream<T>(ref Subject<T> subject)
		{
			if (_Ended) { return Rx.Empty<T>(); }
			return subject ?? (subject = new Subject<T>());
		}

		internal IObservable<Unit> UpdateAsObservable() => Stream(ref _Update);
		internal IObservable<Unit> LateUpdateAsObservable() => Stream(ref _LateUpdate);
		internal IObservable<Unit> FixedUpdateAsObservable() => Stream(ref _FixedUpdate);
		internal IObservable<Unit> OnEnableAsObservable() => Stream(ref _Enable);
		internal IObservable<Unit> OnDestroyAsObservable() => _Ended ? Rx.Return(Unit.Default) : Stream(ref _Destroy);
		internal IObservable<Collider> OnTriggerEnterAsObservable() => Stream(ref _TriggerEnter);
		internal IObservable<Collider> OnTriggerExitAsObservable() => Stream(ref _TriggerExit);
		internal IObservable<Collision> OnCollisionEnterAsObservable() => Stream(ref _CollisionEnter);
		internal IObservable<Collision> OnCollisionStayAsObservable() => Stream(ref _CollisionStay);
		internal IObservable<PointerEventData> OnBeginDragAsObservable() => Stream(ref _BeginDrag);
		internal IObservable<PointerEventData> OnEndDragAsObservable() => Stream(ref _EndDrag);

		internal void DisposeOnDestroy(IDisposable disposable)
		{
			if (_Ended) {
				disposable.Dispose();
				return;
			}
			(_Disposables ?? (_Disposables = new List<IDisposable>())).Add(disposable);
		}

		void Update() { _Update?.OnNext(Unit.Default); }
		void LateUpdate() { _LateUpdate?.OnNext(Unit.Default); }
		void FixedUpdate() { _FixedUpdate?.OnNext(Unit.Default); }
		void OnEnable() { _Enable?.OnNext(Unit.Default); }
		void OnTriggerEnter(Collider other) { _TriggerEnter?.OnNext(other); }
		void OnTriggerExit(Collider other) { _TriggerExit?.OnNext(other); }
		void OnCollisionEnter(Collision collision) { _CollisionEnter?.OnNext(collision); }
		void OnCollisionStay(Collision collision) { _CollisionStay?.OnNext(collision); }
		/// <summary>
		/// Every stream shares this one component, so an object given any trigger stream here, even
		/// only Update, answers ExecuteEvents for begin and end drag; in UniRx only the drag
		/// trigger components implement these handlers.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData) { _BeginDrag?.OnNext(eventData); }
		public void OnEndDrag(PointerEventData eventData) { _EndDrag?.OnNext(eventData); }

		void OnDestroy()
		{
			if (_Ended) { return; }
			_Ended = true;
			_Destroy?.OnNext(Unit.Default);
			_Destroy?.OnCompleted();
			_Update?.OnCompleted();
			_LateUpdate?.OnCompleted();
			_FixedUpdate?.OnCompleted();
			_Enable?.OnCompleted();
			_TriggerEnter?.OnCompleted();
			_TriggerExit?.OnCompleted();
			_CollisionEnter?.OnCompleted();
			_CollisionStay?.OnCompleted();
			_BeginDrag?.OnCompleted();
			_EndDrag?.OnCompleted();
			if (_Disposables != null) {
				foreach (var d in _Disposables.ToArray()) { d.Dispose(); }
				_Disposables = null;
			}
		}
	}

	public static class ObservableTriggerExtensions
	{
		static IObservable<T> On<T>(Component component, Func<ObservableTrigger, IObservable<T>> stream)
		{
			return component == null ? Rx.Empty<T>() : On(component.gameObject, stream);
		}

		static IObservable<T> On<T>(GameObject gameObject, Func<ObservableTrigger, IObservable<T>> stream)
		{
			return gameObject == null ? Rx.Empty<T>() : stream(ObservableTrigger.Get(gameObject));
		}

		public static IObservable<Unit> UpdateAsObservable(this Component component) => On(component, t => t.UpdateAsObservable());
		public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) => On(gameObject, t => t.UpdateAsObservable());
		public static IObservable<Unit> LateUpdateAsObservable(this Component component) => On(component, t => t.LateUpdateAsObservable());
		public static IObservable<Unit> FixedUpdateAsObservable(this Component component) => On(component, t => t.FixedUpdateAsObservable());
		public static IObservable<Unit> OnEnableAsObservable(this Component component) => On(component, t => t.OnEnableAsObservable());
		public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component) => On(component, t => t.OnTriggerEnterAsObservable());
		public static IObservable<Collider> OnTriggerEnterAsObservable(this GameObject gameObject) => On(gameObject, t => t.OnTriggerEnterAsObservable());
		public static IObservable<Collider> OnTriggerExitAsObservable(this Component component) => On(component, t => t.OnTriggerExitAsObservable());
		public static IObservable<Collision> OnCollisionEnterAsObservable(this Component component) => On(component, t => t.OnCollisionEnterAsObservable());
		public static IObservable<Collision> OnCollisionStayAsObservable(this Component component) => On(component, t => t.OnCollisionStayAsObservable());
		public static IObservable<PointerEventData> OnBeginDragAsObservable(this Component component) => On(component, t => t.OnBeginDragAsObservable());
		public static IObservable<PointerEventData> OnEndDragAsObservable(this Component component) => On(component, t => t.OnEndDragAsObservable());

		// A stream that is already over when the object is gone: it gives one Unit then.
		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			return component == null ? Rx.Return(Unit.Default) : On(component.gameObject, t => t.OnDestroyAsObservable());
		}
	}
}
