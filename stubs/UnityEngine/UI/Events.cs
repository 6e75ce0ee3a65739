// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and the prefab's persistent calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call wired in the prefab: a public or private method of the target (a component, or any component of a GameObject).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        // The object the prefab passes to a method that takes one (Unity's object argument); null for none.
        public Object argument;
        // A constant the prefab passes instead (Unity's int, float, string or bool argument), as text; null for none.
        public string value;
    }

    /// <summary>
    /// Holds the listeners added at run time. They are not serialized, so an instantiated copy starts
    /// without them, as in Unity; the persistent calls are serialized and run first.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> listeners;

        [SerializeField]
        private List<PersistentCall> calls = new List<PersistentCall>();

        /// <summary>Runs the persistent calls: a method taking the event's arguments, or none.</summary>
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in calls.ToArray())
            {
                GameObject go = call.target as GameObject;
                Object[] targets = go != null ? (Object[])go.GetComponents<Component>() : new[] { call.target };
                foreach (Object target in targets)
                {
                    object[] callArgs = call.argument != null ? new object[] { call.argument } : call.value != null ? new object[] { call.value } : args;
                    MethodInfo method = target == null ? null : FindMethod(target.GetType(), call.method, callArgs.Length);
                    if (method != null && call.value != null && method.GetParameters().Length == 1)
                    {
                        callArgs[0] = Convert.ChangeType(call.value, method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    if (method != null)
                    {
                        method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : callArgs, null);
                        break;
                    }
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                int count = method.GetParameters().Length;
                if (method.Name == name && (count == 0 || count == argCount))
                {
                    return method;
                }
            }
            return null;
        }

        protected void Add(Delegate listener)
        {
            if (listeners == null)
            {
                listeners = new List<Delegate>();
            }
            listeners.Add(listener);
        }

        protected void Remove(Delegate listener)
        {
            if (listeners != null)
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>A copy, so listeners may add or remove listeners while the event runs.</summary>
        protected Delegate[] Snapshot()
        {
            return listeners == null ? new Delegate[0] : listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }
}
