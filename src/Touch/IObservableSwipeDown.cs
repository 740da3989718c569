using System;
using UniRx;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells each swipe down the screen.
	/// </summary>
	public interface IObservableSwipeDown
	{
		IObservable<Unit> OnSwipeDown();
	}
}
