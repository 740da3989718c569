using System;
using UnityEngine;

namespace UnityGame.App.Action.Player
{
	/// <summary>
	/// Tells a direction the player is turned to from outside its input (a warp's exit).
	/// </summary>
	public interface IChanger
	{
		IObservable<Vector3> OnChanger();
	}
}
