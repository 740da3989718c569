using System;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
	/// <summary>
	/// Tells the direction of each shot.
	/// </summary>
	public interface IShooter
	{
		IObservable<Vector3> OnShot();
	}
}
