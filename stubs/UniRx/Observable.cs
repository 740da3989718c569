// Stand-in for UniRx's Observable (factories and operators): hands the work on to System.Reactive.
using System;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	// Game files import UniRx only, so the operators they chain are exposed here and forward to
	// System.Reactive.Linq.Observable. Time-based ones run on the frame clock, frame-count ones on Host.Ticking.
	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return Rx.Create(subscribe); }
		public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
		public static IObservable<Unit> ReturnUnit() { return Rx.Return(Unit.Default); }
		public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, FrameClock.Instance); }
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }

		// One Unit at the next frame's Ticking, then completion.
		public static IObservable<Unit> NextFrame() { return ReturnUnit().DelayFrame(1); }

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) { return Rx.Select(source, selector); }
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
		public static IObservable<T> Merge<T>(this IObservable<T> first, IObservable<T> second) { return Rx.Merge(first, second); }

		// UniRx's First/FirstOrDefault are streams (System.Reactive's blocking ones are not wanted here).
		public static IObservable<T> First<T>(this IObservable<T> source) { return Rx.FirstAsync(source); }
		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.FirstAsync(source, predicate); }
		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) { return Rx.FirstOrDefaultAsync(source); }

		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Delay(source, dueTime, FrameClock.Instance); }
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Timeout(source, dueTime, FrameClock.Instance); }

		// Passes a value, then drops the values that come before dueTime has gone by on the frame clock.
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Rx.Defer(() => {
				var open = DateTimeOffset.MinValue;
				return Rx.Where(source, _ => {
					var now = FrameClock.Instance.Now;
					if (now < open) { return false; }
					open = now + dueTime;
					return true;
				});
			});
		}

		// Values and completion come out frameCount frames later, at that frame's Ticking; errors at once.
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
		{
			return Rx.Create<T>(observer => {
				var pending = new CompositeDisposable();
				pending.Add(ObservableExtensions.Subscribe(source,
					x => pending.Add(FrameClock.Instance.AfterFrames(frameCount, () => observer.OnNext(x))),
					observer.OnError,
					() => pending.Add(FrameClock.Instance.AfterFrames(frameCount, observer.OnCompleted))));
				return pending;
			});
		}
	}
}
