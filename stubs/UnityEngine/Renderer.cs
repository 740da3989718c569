// Stand-in for Unity's UnityEngine.Renderer and SpriteRenderer (draw nothing; hold what the game sets; see README).
namespace UnityEngine
{
	public class Renderer : Component
	{
		MaterialPropertyBlock _Block;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public void SetPropertyBlock(MaterialPropertyBlock properties) { _Block = properties; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}
}
