// Stand-in for Unity's UnityEngine.SystemLanguage (the languages the game names; see README).
namespace UnityEngine
{
	public enum SystemLanguage { Chinese, English, Japanese, ChineseSimplified, ChineseTraditional }
}
