using System;
using UniRx;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells each swipe to the left.
	/// </summary>
	public interface IObservableSwipeLeft
	{
		IObservable<Unit> OnSwipeLeft();
	}
}
