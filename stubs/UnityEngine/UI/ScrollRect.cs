// Stand-in for Unity's UnityEngine.UI.ScrollRect: drags move the content; after a drag it glides and slows (no bounds, no layout).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[NonSerialized] bool _Dragging;
		[NonSerialized] Vector2 _PrevPosition;

		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public bool inertia { get; set; } = true;
		// The part of the speed left after one second.
		public float decelerationRate { get; set; } = 0.135f;
		public Vector2 velocity { get; set; }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			_Dragging = true;
		}

		// The content follows the pointer's delta on the allowed axes.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			Vector2 d = eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			content.anchoredPosition += d;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			_Dragging = false;
		}

		// While dragging the velocity follows the content's movement; after it, the content glides on.
		protected virtual void LateUpdate()
		{
			if (content == null) return;
			float dt = Time.unscaledDeltaTime;
			Vector2 pos = content.anchoredPosition;
			if (dt > 0f) {
				if (_Dragging) {
					velocity = Vector2.Lerp(velocity, (pos - _PrevPosition) / dt, dt * 10f);
				} else if (!inertia) {
					velocity = Vector2.zero;
				} else if (velocity != Vector2.zero) {
					Vector2 v = velocity;
					float keep = (float)Math.Pow(decelerationRate, dt);
					for (int axis = 0; axis < 2; axis++) {
						v[axis] *= keep;
						if (Mathf.Abs(v[axis]) < 1f) v[axis] = 0f;
						pos[axis] += v[axis] * dt;
					}
					velocity = v;
					content.anchoredPosition = pos;
				}
			}
			_PrevPosition = pos;
		}
	}
}
