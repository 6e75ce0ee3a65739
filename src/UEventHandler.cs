using System;
using System.Collections.Generic;

[Serializable]
public class UEventHandler {
    private event EventHandler onTrigger;
    private List<EventHandler> subscribers = new List<EventHandler>();

    public void Clear() {
        for (int i = 0; i < subscribers.Count; i++) {
            onTrigger -= subscribers[i];
        }
        onTrigger = null;
    }

    private void OnDestroy() {
        Clear();
    }

    public void Invoke() {
        if (onTrigger != null) {
            onTrigger.Invoke();
        }
    }

    /// <summary>
    /// Delegate for the triggered event
    /// </summary>
    public delegate void EventHandler();

    /// <summary>
    /// Used to enable the += operator
    /// </summary>
    /// <param name="c1">A task to append to</param>
    /// <param name="c2">A task to be called</param>
    /// <returns>Appended task</returns>
    public static UEventHandler operator +(UEventHandler c1, EventHandler c2) {
        c1.onTrigger += c2;
        c1.subscribers.Add(c2);
        return c1;
    }

    /// <summary>
    /// Used to enable the -= operator
    /// </summary>
    /// <param name="c1">A task to remove from</param>
    /// <param name="c2">Task to be removed</param>
    /// <returns>Removed task</returns>
    public static UEventHandler operator -(UEventHandler c1, EventHandler c2) {
        c1.onTrigger -= c2;
        c1.subscribers.Remove(c2);
        return c1;
    }


    public static bool operator !=(UEventHandler c1, EventHandler c2) {
        if (ReferenceEquals(c1.onTrigger, null))
            return !ReferenceEquals(c2, null);
        return !c1.onTrigger.Equals(c2);
    }

    public static bool operator ==(UEventHandler c1, EventHandler c2) {
        if (ReferenceEquals(c1.onTrigger, null))
            return ReferenceEquals(c2, null);
        return c1.onTrigger.Equals(c2);
    }
}
