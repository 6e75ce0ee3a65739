/*
 * Generic twin of UEventHandler: a serializable multicast whose handlers take one typed argument.
 * Compared with null it tells whether it has no or some subscribers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UEventHandler<T> {
    private event EventHandler onTrigger;
    private List<EventHandler> subscribers = new List<EventHandler>();

    public void Clear() {
        for (int i = 0; i < subscribers.Count; i++) {
            onTrigger -= subscribers[i];
        }
        subscribers.Clear();
        onTrigger = null;
    }

    public void Invoke(T value) {
        if (onTrigger != null) {
            onTrigger.Invoke(value);
        }
    }

    /// <summary>
    /// Delegate for the triggered event
    /// </summary>
    public delegate void EventHandler(T value);

    public static UEventHandler<T> operator +(UEventHandler<T> c1, EventHandler c2) {
        c1.onTrigger += c2;
        c1.subscribers.Add(c2);
        return c1;
    }

    public static UEventHandler<T> operator -(UEventHandler<T> c1, EventHandler c2) {
        c1.onTrigger -= c2;
        c1.subscribers.Remove(c2);
        return c1;
    }

    public static bool operator !=(UEventHandler<T> c1, EventHandler c2) {
        if (ReferenceEquals(c1.onTrigger, null))
            return !ReferenceEquals(c2, null);
        return !c1.onTrigger.Equals(c2);
    }

    public static bool operator ==(UEventHandler<T> c1, EventHandler c2) {
        if (ReferenceEquals(c1.onTrigger, null))
            return ReferenceEquals(c2, null);
        return c1.onTrigger.Equals(c2);
    }
}
