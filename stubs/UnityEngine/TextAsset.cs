// Stand-in for Unity's UnityEngine.TextAsset (a text file's bytes and text; see README).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { _Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _Bytes = bytes; }

		public string text
		{
			get
			{
				int bom = _Bytes.Length >= 3 && _Bytes[0] == 0xEF && _Bytes[1] == 0xBB && _Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_Bytes, bom, _Bytes.Length - bom);
			}
		}
		public override string ToString() { return text; }
	}
}
