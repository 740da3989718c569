using System;

namespace UnityGame.App.Action
{
	/// <summary>
	/// Vitality of a block or player.
	/// </summary>
	public interface IVitality
	{
		// The hook that damage goes through when it is set
		DamagePassData DamagePass();
		// Raised once, on every client, when the vitality runs out
		IObservable<VitalityParam> OnDestroy();
		// Raises the vitality by add, up to max
		void Add(int add, int max);
	}
}
