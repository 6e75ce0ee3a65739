// Stand-in for UnityEngine.EventSystems event data (BaseEventData, PointerEventData) and EventSystem.current.
namespace UnityEngine.EventSystems
{
    /// <summary>Nothing raycasts here; it only names the current event system, if a scene made one.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button;

        public Vector2 position;

        /// <summary>Pointer movement since the last event; a drag moves a scroll rect's content by it.</summary>
        public Vector2 delta;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
