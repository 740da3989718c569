// Stand-in for UniRx's Unity bridge: AddTo, ObserveEveryValueChanged, ToYieldInstruction, AsyncOperation streams
// and awaiter, Button/InputField streams.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Reactive.Disposables;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class DisposableExtensions
	{
		// Disposed when the object is destroyed (at once when it is gone already).
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			if (component == null) {
				disposable.Dispose();
				return disposable;
			}
			return disposable.AddTo(component.gameObject);
		}

		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null) {
				disposable.Dispose();
			} else {
				ObservableTrigger.Get(gameObject).DisposeOnDestroy(disposable);
			}
			return disposable;
		}
	}

	public static class UnityObservableExtensions
	{
		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
		{
			return new ObservableYieldInstruction<T>(source);
		}

		// The value now, then each change seen once a frame (on Host.Ticking). On a Unity object the stream
		// completes when the object is destroyed.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
			where TSource : class
		{
			return Rx.Create<TProperty>(observer => {
				var unityObject = source as UnityEngine.Object;
				var isUnityObject = (object)unityObject != null;
				if (isUnityObject && unityObject == null) {
					observer.OnCompleted();
					return Disposable.Empty;
				}
				var last = propertySelector(source);
				observer.OnNext(last);
				return FrameClock.Instance.EveryFrame(() => {
					if (isUnityObject && unityObject == null) {
						observer.OnCompleted();
						return false;
					}
					var value = propertySelector(source);
					if (!EqualityComparer<TProperty>.Default.Equals(last, value)) {
						last = value;
						observer.OnNext(value);
					}
					return true;
				});
			});
		}
	}

	// What a coroutine yields on: a nested IEnumerator that keeps waiting until the stream ends, and throws its error.
	public sealed class ObservableYieldInstruction<T> : IEnumerator
	{
		bool _Done;
		Exception _Error;

		internal ObservableYieldInstruction(IObservable<T> source)
		{
			ObservableExtensions.Subscribe(source, _ => { }, e => { _Error = e; _Done = true; }, () => _Done = true);
		}

		public object Current => null;

		public bool MoveNext()
		{
			if (_Error != null) { ExceptionDispatchInfo.Capture(_Error).Throw(); }
			return !_Done;
		}

		public void Reset() { throw new NotSupportedException(); }
	}

	public struct AsyncOperationAwaiter : INotifyCompletion
	{
		readonly AsyncOperation _Operation;

		public AsyncOperationAwaiter(AsyncOperation operation) { _Operation = operation; }

		public bool IsCompleted => _Operation.isDone;

		public void GetResult() { }

		// The continuation runs at the Ticking of the first frame that finds the operation done.
		public void OnCompleted(Action continuation)
		{
			var operation = _Operation;
			FrameClock.Instance.EveryFrame(() => {
				if (!operation.isDone) { return true; }
				continuation();
				return false;
			});
		}
	}

	public static class AsyncOperationExtensions
	{
		public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
		{
			return asyncOperation.AsAsyncOperationObservable();
		}

		// The operation when it is done (at once when it is done already), then completion: a scene's load is
		// heard before the Start of its objects, which read what the listeners hand them.
		public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation
		{
			return Rx.Create<T>(observer => {
				Action<AsyncOperation> done = _ => {
					observer.OnNext(asyncOperation);
					observer.OnCompleted();
				};
				asyncOperation.completed += done;
				return Disposable.Create(() => asyncOperation.completed -= done);
			});
		}

		public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation asyncOperation)
		{
			return new AsyncOperationAwaiter(asyncOperation);
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Rx.Create<Unit>(observer => {
				UnityAction call = () => observer.OnNext(Unit.Default);
				button.onClick.AddListener(call);
				return Disposable.Create(() => button.onClick.RemoveListener(call));
			});
		}

		public static IObservable<string> OnEndEditAsObservable(this InputField inputField)
		{
			return Rx.Create<string>(observer => {
				UnityAction<string> call = observer.OnNext;
				inputField.onEndEdit.AddListener(call);
				return Disposable.Create(() => inputField.onEndEdit.RemoveListener(call));
			});
		}
	}
}
