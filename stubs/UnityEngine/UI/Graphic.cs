// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): hold what the game sets, draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// No renderer: nothing rebuilds the mesh (a BaseMeshEffect's ModifyMesh is called by whoever builds one).
		public virtual void SetVerticesDirty() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }

		// The rect takes the sprite's pixel size.
		public virtual void SetNativeSize()
		{
			if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = string.Empty;
		public Font font { get; set; }
	}
}
