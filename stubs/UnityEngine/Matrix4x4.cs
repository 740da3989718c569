// Stand-in for Unity's UnityEngine.Matrix4x4 (plain math, column vectors; see README).
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		// m[row, col] kept row-major in a flat array of 16
		float[] _M;

		float Get(int r, int c) { return _M == null ? (r == c ? 1f : 0f) : _M[r * 4 + c]; }

		static Matrix4x4 Make(float[] m) { var r = new Matrix4x4(); r._M = m; return r; }

		public static Matrix4x4 identity { get { return Make(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); } }

		public static Matrix4x4 Translate(Vector3 v)
		{
			return Make(new float[] { 1, 0, 0, v.x, 0, 1, 0, v.y, 0, 0, 1, v.z, 0, 0, 0, 1 });
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			// columns are the rotated, scaled axes; the last column is the position
			Vector3 ax = q * new Vector3(s.x, 0f, 0f);
			Vector3 ay = q * new Vector3(0f, s.y, 0f);
			Vector3 az = q * new Vector3(0f, 0f, s.z);
			return Make(new float[] { ax.x, ay.x, az.x, pos.x, ax.y, ay.y, az.y, pos.y, ax.z, ay.z, az.z, pos.z, 0, 0, 0, 1 });
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var m = new float[16];
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++) {
					float sum = 0f;
					for (int k = 0; k < 4; k++) sum += a.Get(r, k) * b.Get(k, c);
					m[r * 4 + c] = sum;
				}
			return Make(m);
		}

		public static Vector4 operator *(Matrix4x4 a, Vector4 v)
		{
			float[] o = new float[4];
			for (int r = 0; r < 4; r++) o[r] = a.Get(r, 0) * v.x + a.Get(r, 1) * v.y + a.Get(r, 2) * v.z + a.Get(r, 3) * v.w;
			return new Vector4(o[0], o[1], o[2], o[3]);
		}
	}
}
