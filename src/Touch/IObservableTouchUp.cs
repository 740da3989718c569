using System;
using UnityEngine;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells each short tap (its screen position).
	/// </summary>
	public interface IObservableTouchUp
	{
		IObservable<Vector3> OnTouchUp();
	}
}
