using System;

namespace UnityGame.App
{
	/// <summary>
	/// Something that tells when it is busy loading (the loading spinner follows it).
	/// </summary>
	public interface ILoading
	{
		IObservable<bool> OnStreamLoading();
	}
}
