using System;
using UnityEngine;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells each frame of a long press (its screen position).
	/// </summary>
	public interface IObservableLongTap
	{
		IObservable<Vector3> OnLongTap();
	}
}
