// Stand-in for Unity's UnityEngine.LayerMask (Unity's built-in layers; other names get free numbers as first asked; see README).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] _Names = new string[32];

		static LayerMask() { Reset(); }

		public static int NameToLayer(string layerName)
		{
			int free = -1;
			for (int i = 0; i < 32; i++)
			{
				if (_Names[i] == layerName) return i;
				if (_Names[i] == null && i >= 8 && free < 0) free = i;
			}
			if (free >= 0) _Names[free] = layerName;
			return free;
		}

		internal static void Reset()
		{
			for (int i = 0; i < 32; i++) _Names[i] = null;
			_Names[0] = "Default";
			_Names[1] = "TransparentFX";
			_Names[2] = "Ignore Raycast";
			_Names[4] = "Water";
			_Names[5] = "UI";
		}
	}
}
