// Stand-in for Unity's UnityEngine.Vector2Int (a pair of ints; see README).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Vector2Int, this stub defines no == or arithmetic operators.
	/// </summary>
	public struct Vector2Int : IEquatable<Vector2Int>
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y) { this.x = x; this.y = y; }

		public bool Equals(Vector2Int other) { return x == other.x && y == other.y; }
		public override bool Equals(object other) { return other is Vector2Int && Equals((Vector2Int)other); }
		public override int GetHashCode() { return HashCode.Combine(x, y); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}
}
