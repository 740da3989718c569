// Stand-in for UniRx's ObservableExtensions (Subscribe with delegates), on System.Reactive.
using System;

namespace UniRx
{
	// Same work as System.Reactive's System.ObservableExtensions.Subscribe. The trailing optional parameter only
	// settles the tie in files that import both System and UniRx: C# then takes the overload that needs no default
	// (System.Reactive's), so neither call is ambiguous; files without `using System;` get these.
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Unit _ = default)
		{
			return global::System.ObservableExtensions.Subscribe(source, onNext);
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted, Unit _ = default)
		{
			return global::System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
		}
	}
}
