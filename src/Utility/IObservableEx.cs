using System;

namespace UnityGame.Utility
{
	/// <summary>
	/// 値を流すコンポーネント (GetComponent で取り出して購読する)
	/// </summary>
	public interface IObservableEx<T>
	{
		IObservable<T> OnStream();
	}
}
