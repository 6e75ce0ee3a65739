// Stand-in for Object.Instantiate's copying: clones a hierarchy and its serialized fields, pointing references at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;
        static readonly object Keep = new object();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                return CloneAsset(original);
            }
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            else if (parent == null || worldPositionStays)
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        /// <summary>Builds the objects and components, the root left inactive so that no message runs yet.</summary>
        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.activeSelfValue = map.Count == 0 ? false : source.activeSelfValue;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            if (source.transform is RectTransform)
            {
                clone.EnsureRectTransform();
            }
            clone.transform.CopyPose(source.transform);
            map[source.transform] = clone.transform;
            foreach (Component component in source.components.ToArray())
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                Component copy = clone.AddRaw(component.GetType(), false);
                if (component is Behaviour)
                {
                    ((Behaviour)copy).enabledValue = ((Behaviour)component).enabledValue;
                }
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        /// <summary>A ScriptableObject gets a new instance with its serialized fields copied; other assets a plain copy.</summary>
        static Object CloneAsset(Object original)
        {
            if (!(original is ScriptableObject))
            {
                return original.ShallowCopy();
            }
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static bool IsEngineBase(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
                || type == typeof(ScriptableObject) || type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(object);
        }

        /// <summary>Serialized: public or [SerializeField], not static/readonly/[NonSerialized]; stand-in types keep all their fields.</summary>
        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            if (field.DeclaringType.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field))
                    {
                        continue;
                    }
                    object value = CopyValue(field.GetValue(source), map, depth);
                    if (value != Keep)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// Objects in the cloned hierarchy become their clones, others stay shared; arrays, lists and [Serializable]
        /// plain objects are copied deep; other references keep the new instance's own value.
        /// </summary>
        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object)
            {
                object clone;
                return map.TryGetValue(value, out clone) ? clone : value;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (depth >= MaxDepth || value is Delegate)
            {
                return Keep;
            }
            // This stub copies arrays and lists nested inside other arrays or lists as well, while
            // Unity does not serialize nested collections such as int[][] or List<List<int>>, so
            // in Unity such a field on the clone keeps the value the new instance gives it.
            if (value is Array)
            {
                Array array = (Array)value;
                Type elementType = type.GetElementType();
                bool copyItems = !typeof(Delegate).IsAssignableFrom(elementType);
                Array copy = Array.CreateInstance(elementType, copyItems ? array.Length : 0);
                for (int i = 0; i < copy.Length; i++)
                {
                    object item = CopyValue(array.GetValue(i), map, depth + 1);
                    if (item == Keep)
                    {
                        return Keep;
                    }
                    copy.SetValue(item, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                if (!typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0]))
                {
                    foreach (object item in (IList)value)
                    {
                        object itemCopy = CopyValue(item, map, depth + 1);
                        if (itemCopy == Keep)
                        {
                            return Keep;
                        }
                        copy.Add(itemCopy);
                    }
                }
                return copy;
            }
            // This stub goes by the value's runtime type, while Unity goes by the field's declared
            // type. So a field of interface type holding a [Serializable] object is copied here,
            // and Unity leaves it unserialized unless it is marked [SerializeReference].
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = NewPlain(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return Keep;
        }

        static object NewPlain(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
