using System;
using UniRx;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells each swipe to the right.
	/// </summary>
	public interface IObservableSwipeRight
	{
		IObservable<Unit> OnSwipeRight();
	}
}
