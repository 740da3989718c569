using System;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
	/// <summary>
	/// Tells the direction the player moves in (zero when stopped).
	/// </summary>
	public interface IMover
	{
		IObservable<Vector3> OnSpeed();
	}
}
