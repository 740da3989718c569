using System;
using UnityEngine;

namespace UnityGame.Touch
{
	/// <summary>
	/// Tells where a drag is each frame (on the ground plane, see TouchInput).
	/// </summary>
	public interface IObservableDrag
	{
		IObservable<Vector3> OnDrag();
	}
}
