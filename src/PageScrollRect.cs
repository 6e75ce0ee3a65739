/*
 * Extends the Unity scroll rect so listeners can follow paging drags as they begin, move and end.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageScrollRect : ScrollRect
{
    public delegate void PageScrollHandler();
    public delegate void PageScrollVectorHandler(Vector2 velocity);

    public event PageScrollHandler DragStarted;
    public event PageScrollVectorHandler DragUpdated;
    public event PageScrollHandler DragEnded;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (DragStarted != null) DragStarted();
        base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Raised after the base drag handling has moved the content, passing the scroll rect's
        // current velocity.
        if (DragUpdated != null) DragUpdated(this.velocity);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // Zeroing the velocity before the drag ends means no inertial fling follows release when
        // DragEnded fires.
        StopMovement();
        base.OnEndDrag(eventData);
        if (DragEnded != null) DragEnded();
    }
}
