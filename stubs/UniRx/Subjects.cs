// Stand-in for UniRx's Unit, Subject, ReactiveProperty and SingleAssignmentDisposable, on System.Reactive.
using System;
using System.Collections.Generic;
using RxDisposables = System.Reactive.Disposables;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
	[Serializable]
	public struct Unit
	{
		public static readonly Unit Default = new Unit();
	}

	/// <summary>
	/// Unlike UniRx's Subject, this one does not implement UniRx's ISubject&lt;T&gt;, so it cannot
	/// go where that interface is asked for; all of its work is passed to a System.Reactive
	/// subject.
	/// </summary>
	public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
	{
		readonly RxSubjects.Subject<T> _Inner = new RxSubjects.Subject<T>();

		public bool HasObservers => _Inner.HasObservers;
		public void OnNext(T value) { _Inner.OnNext(value); }
		public void OnError(Exception error) { _Inner.OnError(error); }
		public void OnCompleted() { _Inner.OnCompleted(); }
		public IDisposable Subscribe(IObserver<T> observer) { return _Inner.Subscribe(observer); }
		public void Dispose() { _Inner.Dispose(); }
	}

	// Holds a value: a new subscriber gets it at once, then every change; setting an equal value tells no one.
	public class ReactiveProperty<T> : IObservable<T>
	{
		readonly RxSubjects.Subject<T> _Changed = new RxSubjects.Subject<T>();
		T _Value;

		public ReactiveProperty() { }
		public ReactiveProperty(T initialValue) { _Value = initialValue; }

		public T Value {
			get { return _Value; }
			set {
				if (EqualityComparer<T>.Default.Equals(_Value, value)) { return; }
				_Value = value;
				_Changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(_Value);
			return _Changed.Subscribe(observer);
		}
	}

	public sealed class SingleAssignmentDisposable : IDisposable
	{
		readonly RxDisposables.SingleAssignmentDisposable _Inner = new RxDisposables.SingleAssignmentDisposable();

		public IDisposable Disposable {
			get { return _Inner.Disposable; }
			set { _Inner.Disposable = value; }
		}

		public void Dispose() { _Inner.Dispose(); }
	}
}
