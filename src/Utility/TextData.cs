/*
 * Looks up display text by key in a JSON object that is loaded from Resources once, on the first
 * Get that finds the asset. The Font property loads its prefab again on every read.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// 画面に出す文言。Resources/TextData の JSON ({"キー": "文言"}) から引く。
	/// </summary>
	public static class TextData
	{
		private const string TablePath = "TextData";
		private const string FontPath = "FontAsset";

		private static Dictionary<string, string> _Table;

		/// <summary>
		/// キーの文言。知らないキーなら null
		/// </summary>
		public static string Get(string key)
		{
			if (_Table == null)
			{
				var asset = Resources.Load<TextAsset>(TablePath);
				// Nothing is cached when the asset is missing, so every later Get tries the load
				// again and also returns null.
				if (asset == null)
				{
					return null;
				}
				_Table = JsonMapper.ToObject<Dictionary<string, string>>(asset.text);
			}
			string text;
			// The null check matters because TryGetValue throws on a null key instead of returning
			// false.
			return key != null && _Table.TryGetValue(key, out text) ? text : null;
		}

		/// <summary>
		/// 文言に使うフォント。Resources/FontAsset のプレハブの FontAsset から。なければ null
		/// </summary>
		public static Font Font
		{
			get
			{
				var prefab = Resources.Load<GameObject>(FontPath);
				var fontAsset = prefab != null ? prefab.GetComponent<FontAsset>() : null;
				return fontAsset != null ? fontAsset.Data : null;
			}
		}
	}
}
