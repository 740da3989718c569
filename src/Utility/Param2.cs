/*
 * A pair whose two values are set only by the constructor, so two values can travel as one stream
 * item.
 */
namespace UnityGame.Utility
{
	/// <summary>
	/// 値二つの組
	/// </summary>
	public class Param2<T0, T1>
	{
		public T0 Param0 { get; private set; }
		public T1 Param1 { get; private set; }

		public Param2(T0 param0, T1 param1)
		{
			Param0 = param0;
			Param1 = param1;
		}
	}
}
