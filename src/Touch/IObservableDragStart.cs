using System;
using UnityEngine;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells where a drag starts (on the ground plane, see TouchInput).
	/// </summary>
	public interface IObservableDragStart
	{
		IObservable<Vector3> OnDragStart();
	}
}
