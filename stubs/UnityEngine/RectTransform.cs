// Stand-in for Unity's UnityEngine.RectTransform (UI layout values as plain data; see README).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 _Anchored;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition { get { return _Anchored; } set { _Anchored = value; } }
		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(_Anchored.x, _Anchored.y, _LocalPosition.z); }
			set { _Anchored = new Vector2(value.x, value.y); _LocalPosition.z = value.z; }
		}
		// The anchored position is kept; the local position follows from the anchors in the parent's rect.
		public override Vector3 localPosition
		{
			get { var r = AnchorReference(); return new Vector3(_Anchored.x + r.x, _Anchored.y + r.y, _LocalPosition.z); }
			set { var r = AnchorReference(); _Anchored = new Vector2(value.x - r.x, value.y - r.y); _LocalPosition.z = value.z; }
		}
		public Rect rect
		{
			get
			{
				var p = parent as RectTransform;
				float w = sizeDelta.x, h = sizeDelta.y;
				if (!ReferenceEquals(p, null))
				{
					var pr = p.rect;
					w += pr.width * (anchorMax.x - anchorMin.x);
					h += pr.height * (anchorMax.y - anchorMin.y);
				}
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		Vector2 AnchorReference()
		{
			var p = parent as RectTransform;
			if (ReferenceEquals(p, null)) return Vector2.zero;
			var pr = p.rect;
			float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
			float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
			return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
		}

		internal override void CopyTo(Transform dst)
		{
			base.CopyTo(dst);
			var r = dst as RectTransform;
			if (ReferenceEquals(r, null)) return;
			r._Anchored = _Anchored;
			r.anchorMin = anchorMin;
			r.anchorMax = anchorMax;
			r.pivot = pivot;
			r.sizeDelta = sizeDelta;
		}
	}
}
