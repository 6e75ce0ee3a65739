// Stand-in for UnityEngine.UI.ScrollRect: holds content, axes, position and velocity; a drag moves the content.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;

        public bool horizontal = true;

        public bool vertical = true;

        /// <summary>Held as set: with no layout there is no content size to map it onto.</summary>
        public Vector2 normalizedPosition;

        public Vector2 velocity;

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }

        /// <summary>Moves the content by the pointer's movement along the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 delta = new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
            if (content != null)
            {
                Vector3 position = content.localPosition;
                content.localPosition = new Vector3(position.x + delta.x, position.y + delta.y, position.z);
            }
            if (Time.unscaledDeltaTime > 0f)
            {
                velocity = new Vector2(delta.x / Time.unscaledDeltaTime, delta.y / Time.unscaledDeltaTime);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
