/*
 * Masks an int by XOR with a key drawn once per run; masking twice restores it.
 */
using System;

namespace UnityGame.Core
{
	/// <summary>
	/// メモリ上の値を隠す。実行ごとに変わる鍵との XOR なので、二度かけると元に戻る。
	/// </summary>
	public class Protector
	{
		private static readonly int _Key = new Random().Next(int.MinValue, int.MaxValue);

		public int Mask(int value)
		{
			return value ^ _Key;
		}
	}
}
