// Stand-in for UnityEngine.UI.Button: a left click or a submit invokes onClick when active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        /// <summary>
        /// Unlike Unity, a submit here only invokes onClick; no pressed state is shown and nothing
        /// returns it to normal.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }

        void Press()
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }
}
