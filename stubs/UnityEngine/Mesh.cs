// Stand-in for Unity's UnityEngine.Mesh, MeshFilter, MeshRenderer and MaterialPropertyBlock (data only; see README).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		/// <summary>
		/// Returns the stored array itself, whereas Unity's getter returns a copy.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<string, Texture> _Textures = new Dictionary<string, Texture>();

		public void SetTexture(string name, Texture value) { _Textures[name] = value; }
	}
}
