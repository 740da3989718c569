using System;

namespace UnityGame.Core
{
	/// <summary>
	/// セーブデータの基底。派生クラスの public なフィールドとプロパティがそのまま JSON になる。
	/// </summary>
	[Serializable]
	public class SaveDataBase
	{
	}
}
