// Stand-in for Unity's UnityEngine.UI mesh effects (BaseMeshEffect, VertexHelper as a plain vertex list, UIVertex).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper
	{
		readonly List<UIVertex> _Verts = new List<UIVertex>();

		public int currentVertCount { get { return _Verts.Count; } }

		public void AddVert(UIVertex v) { _Verts.Add(v); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = _Verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { _Verts[i] = vertex; }
	}
}

namespace UnityEngine
{
	/// <summary>
	/// Only position and uv1; Unity's UIVertex also carries color, normals and other uvs.
	/// </summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Vector2 uv1;
	}
}
