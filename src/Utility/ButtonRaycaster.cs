/*
 * Forwards pointer, selection and submit events received by this object to TargetButton, so this
 * object acts as an extra hit area for that button. Each handler calls ExecuteEvents.Execute on
 * the button's GameObject with the original event data captured in a lambda, and passes null as
 * Execute's own event data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityGame.Utility
{
    public class ButtonRaycaster : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        /// <summary>
        /// Must be assigned before any event arrives, because every handler reads
        /// TargetButton.gameObject.
        /// </summary>
        public Button TargetButton { get; set; }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // Execute invokes handlers only on the target object itself, not on its parents, and
            // the lambda ignores its own event argument in favour of the captured eventData.
            ExecuteEvents.Execute<IPointerDownHandler>(TargetButton.gameObject, null, (target, ev) => target.OnPointerDown(eventData));
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            ExecuteEvents.Execute<IPointerUpHandler>(TargetButton.gameObject, null, (target, ev) => target.OnPointerUp(eventData));
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            ExecuteEvents.Execute<IPointerClickHandler>(TargetButton.gameObject, null, (target, ev) => target.OnPointerClick(eventData));
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ExecuteEvents.Execute<IPointerEnterHandler>(TargetButton.gameObject, null, (target, ev) => target.OnPointerEnter(eventData));
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            ExecuteEvents.Execute<IPointerExitHandler>(TargetButton.gameObject, null, (target, ev) => target.OnPointerExit(eventData));
        }

        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
             ExecuteEvents.Execute<ISelectHandler>(TargetButton.gameObject, null, (target, ev) => target.OnSelect(eventData));
        }

        void IDeselectHandler.OnDeselect(BaseEventData eventData)
        {
            ExecuteEvents.Execute<IDeselectHandler>(TargetButton.gameObject, null, (target, ev) => target.OnDeselect(eventData));
        }

        void ISubmitHandler.OnSubmit(BaseEventData eventData)
        {
            ExecuteEvents.Execute<ISubmitHandler>(TargetButton.gameObject, null, (target, ev) => target.OnSubmit(eventData));
        }
    }
}
