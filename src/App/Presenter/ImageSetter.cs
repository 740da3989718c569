/*
 * Picks this object's Image sprite from the app language once in Awake: Japanese, Traditional
 * Chinese, and Simplified or generic Chinese get their own sprites, and every other language falls
 * back to the English sprite.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Utility;

/// <summary>
/// 言語毎に指定された画像を自動適用.
/// </summary>
namespace UnityGame.App.Presenter
{
	public class ImageSetter : MonoBehaviour
	{
		[SerializeField]
		private Sprite _Sprite_ja;
		[SerializeField]
		private Sprite _Sprite_en;
		[SerializeField]
		private Sprite _Sprite_cn;
		[SerializeField]
		private Sprite _Sprite_tw;

		void Awake()
		{
			switch (AppLanguage.Language)
			{
				case SystemLanguage.Japanese:
					gameObject.GetImage().sprite = _Sprite_ja;
					break;
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					gameObject.GetImage().sprite = _Sprite_cn;
					break;
				case SystemLanguage.ChineseTraditional:
					gameObject.GetImage().sprite = _Sprite_tw;
					break;
				default:
					gameObject.GetImage().sprite = _Sprite_en;
					break;
			}
		}
	}
}
