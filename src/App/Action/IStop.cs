using System;
using UniRx;

namespace UnityGame.App.Action
{
	/// <summary>
	/// Tells when play stops (won or lost).
	/// </summary>
	public interface IStop
	{
		IObservable<Unit> OnStop();
	}
}
