// Stand-in for the engine's script messages: finds Awake, Update, ... by name on the most-derived type and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// The method of that name declared nearest the most-derived type (public or private), preferring argCount
        /// parameters, else any with at most one; null when none.
        /// </summary>
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            MethodInfo found;
            if (!cache.TryGetValue((type, name, argCount), out found))
            {
                found = Lookup(type, name, argCount);
                cache[(type, name, argCount)] = found;
            }
            return found;
        }

        static MethodInfo Lookup(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo fallback = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == argCount)
                    {
                        return m;
                    }
                    if (count <= 1)
                    {
                        fallback = m;
                    }
                }
                if (fallback != null)
                {
                    return fallback;
                }
            }
            return null;
        }

        /// <summary>Sends a message if the target has it; returns what the method returned. Exceptions are logged.</summary>
        internal static object Send(Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            return method == null ? null : Invoke(target, method, null);
        }

        internal static object Send(Object target, string name, object arg)
        {
            MethodInfo method = Find(target.GetType(), name, 1);
            return method == null ? null : Invoke(target, method, arg);
        }

        internal static object Invoke(Object target, MethodInfo method, object arg)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
