// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Slider, Scrollbar, InputField): no visual states.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public bool interactable { get; set; } = true;

		// Not interactable also when a CanvasGroup on it or above it is not.
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent) {
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable) return false;
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// A click counts only with the left button, on an active, enabled and interactable button.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float _Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		// Kept within 0..1; a change is sent to onValueChanged.
		public virtual float value { get { return _Value; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp01(input);
			if (v == _Value) return;
			_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		float _Value;
		float _Size = 0.2f;

		public float value { get { return _Value; } set { _Value = Mathf.Clamp01(value); } }
		public float size { get { return _Size; } set { _Size = Mathf.Clamp01(value); } }
	}

	// Editing: ActivateInputField (or OnSelect) starts it, text changes go to onValueChanged, and
	// DeactivateInputField (or OnDeselect) ends it and sends the text to onEndEdit.
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string _Text = string.Empty;

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		// 0 is no limit.
		public int characterLimit { get; set; }
		[field: NonSerialized] public bool isFocused { get; private set; }

		public string text
		{
			get { return _Text; }
			set
			{
				string v = value ?? string.Empty;
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == _Text) return;
				_Text = v;
				onValueChanged.Invoke(v);
			}
		}

		public void ActivateInputField()
		{
			if (IsActive() && IsInteractable()) isFocused = true;
		}

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(_Text);
		}

		public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
	}
}
