// Stand-in for Unity's UnityEngine.Sprite (a textured quad: rect, pivot and mesh data; see README).
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public Vector2[] vertices { get; private set; } = new Vector2[0];
		public Vector2[] uv { get; private set; } = new Vector2[0];
		public ushort[] triangles { get; private set; } = new ushort[0];

		// A quad over rect of texture; pivot in 0..1 of the rect; vertices in world units.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			var s = new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
			float x0 = -s.pivot.x / pixelsPerUnit, y0 = -s.pivot.y / pixelsPerUnit;
			float x1 = x0 + rect.width / pixelsPerUnit, y1 = y0 + rect.height / pixelsPerUnit;
			s.vertices = new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x0, y0), new Vector2(x1, y0) };
			float tw = texture != null && texture.width > 0 ? texture.width : 1f;
			float th = texture != null && texture.height > 0 ? texture.height : 1f;
			float u0 = rect.x / tw, v0 = rect.y / th, u1 = (rect.x + rect.width) / tw, v1 = (rect.y + rect.height) / th;
			s.uv = new[] { new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u0, v0), new Vector2(u1, v0) };
			s.triangles = new ushort[] { 0, 1, 3, 3, 2, 0 };
			return s;
		}
	}
}
