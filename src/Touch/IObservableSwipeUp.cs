using System;
using UniRx;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells each swipe up the screen.
	/// </summary>
	public interface IObservableSwipeUp
	{
		IObservable<Unit> OnSwipeUp();
	}
}
