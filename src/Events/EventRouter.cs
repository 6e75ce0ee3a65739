/*
 * Re-raises the engine's messages on its object as C# events, with this router as the sender.
 */
using UnityEngine;

namespace Events
{
    public class EventRouter : MonoBehaviour
    {
        public event SenderEventHandler MouseUpAsButton;
        public event ColliderEventHandler TriggerStayed;

        void OnMouseUpAsButton()
        {
            if (MouseUpAsButton != null)
                MouseUpAsButton(this);
        }

        void OnTriggerStay(Collider other)
        {
            if (TriggerStayed != null)
                TriggerStayed(this, other);
        }
    }
}
