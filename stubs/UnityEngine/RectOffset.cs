// Stand-in for Unity's UnityEngine.RectOffset (four edge sizes; see README).
using System;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }

		public RectOffset() { }
	}
}
