using System;

namespace UnityGame.App.Action
{
	/// <summary>
	/// Tells when play starts (true) in the match.
	/// </summary>
	public interface IPlay
	{
		IObservable<bool> OnPlay();
	}
}
