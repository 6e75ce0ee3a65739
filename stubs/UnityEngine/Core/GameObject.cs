// Stand-in for UnityEngine.GameObject: a named node with components, active state, layer and tag.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>The object a component being constructed belongs to (so constructors can read name and transform).</summary>
        [ThreadStatic]
        internal static GameObject constructing;

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroy;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// Unity also has a constructor that takes component types to add; this stub takes only the
        /// name.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            components.Add(Lifecycle.Construct(typeof(Transform), this));
            Lifecycle.gameObjects.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// This stub stores any int, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// This stub stores any string, while Unity throws when the tag is not defined in the Tag
        /// Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parentTransform)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>True when this object or one of its parents is an asset (a placeholder prefab): no messages.</summary>
        internal bool InAsset
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parentTransform)
                {
                    if (t.gameObject.isAsset)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Lifecycle.ActiveChanged(this, was);
        }

        /// <summary>The old API: reads activeInHierarchy, sets activeSelf.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActiveRecursively(bool state)
        {
            SetActive(state);
            foreach (Transform child in transform)
            {
                child.gameObject.SetActiveRecursively(state);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return EnsureRectTransform();
            }
            if (componentType == typeof(Transform))
            {
                return transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType + " to " + name);
                return null;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in required.types)
                {
                    if (GetComponent(t) is null)
                    {
                        AddComponent(t);
                    }
                }
            }
            return AddRaw(componentType, true);
        }

        /// <summary>Adds without required components; Awake and OnEnable run at once when asked and active.</summary>
        internal Component AddRaw(Type componentType, bool wake)
        {
            Component component = Lifecycle.Construct(componentType, this);
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (!(behaviour is null))
            {
                Lifecycle.behaviours.Add(behaviour);
                if (wake && activeInHierarchy && !InAsset)
                {
                    Lifecycle.Wake(behaviour);
                }
            }
            return component;
        }

        /// <summary>Turns the plain Transform into a RectTransform in place, keeping pose and hierarchy.</summary>
        internal RectTransform EnsureRectTransform()
        {
            RectTransform rect = transform as RectTransform;
            if (!(rect is null))
            {
                return rect;
            }
            Transform old = transform;
            rect = (RectTransform)Lifecycle.Construct(typeof(RectTransform), this);
            rect.TakeOver(old);
            components[0] = rect;
            old.destroyed = true;
            return rect;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>Depth first from this object; inactive objects are skipped unless asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>This object's or the nearest active parent's component.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parentTransform)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the named method (public or private, no or one parameter) on every script of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    MethodInfo method = Messages.Find(c.GetType(), methodName, value == null ? 0 : 1);
                    if (method != null)
                    {
                        received = true;
                        Messages.Invoke(c, method, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>The active scene for scene objects; an invalid scene for assets.</summary>
        public Scene scene
        {
            // This stub reports the active scene for every scene object, while Unity gives the
            // scene the object lives in. That differs when several scenes are loaded and for
            // objects kept with DontDestroyOnLoad.
            get { return InAsset ? default(Scene) : SceneManager.GetActiveScene(); }
        }

        /// <summary>The first active scene object with this name, or path of names ("A/B"; "/A/B" from a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in Lifecycle.gameObjects.ToArray())
            {
                if (!go.destroyed && !go.InAsset && go.activeInHierarchy && Matches(go.transform, parts))
                {
                    return go;
                }
            }
            return null;
        }

        static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (i == 0 && parts[0].Length == 0 && parts.Length > 1)
                {
                    return t is null;
                }
                if (t is null || t.gameObject.name != parts[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return true;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
