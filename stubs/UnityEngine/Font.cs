// Stand-in for Unity's UnityEngine.Font (a named asset, no glyphs; see README).
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
