// Stand-in for the engine's object bookkeeping: object lists, Awake/OnEnable/OnDisable/OnDestroy delivery and deferred destroys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        /// <summary>Every live GameObject (scene objects and assets), in creation order.</summary>
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();

        /// <summary>Every live script on a GameObject, in the order added.</summary>
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        internal static Component Construct(Type type, GameObject owner)
        {
            GameObject previous = GameObject.constructing;
            GameObject.constructing = owner;
            try
            {
                Component component = (Component)Activator.CreateInstance(type, true);
                component.gameObject = owner;
                return component;
            }
            finally
            {
                GameObject.constructing = previous;
            }
        }

        /// <summary>True when the script gets Start and Update: enabled, awake, on an active scene object.</summary>
        internal static bool Live(MonoBehaviour script)
        {
            return !script.destroyed && script.enabledValue && script.awoken && script.gameObject.activeInHierarchy && !script.gameObject.InAsset;
        }

        /// <summary>Awake once, then OnEnable if enabled; only while the object is active.</summary>
        internal static void Wake(MonoBehaviour script)
        {
            if (script.destroyed || !script.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!script.awoken)
            {
                script.awoken = true;
                Messages.Send(script, "Awake");
            }
            if (!script.destroyed && script.enabledValue && !script.enableSent && script.gameObject.activeInHierarchy)
            {
                script.enableSent = true;
                Messages.Send(script, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour script)
        {
            if (script.enableSent)
            {
                script.enableSent = false;
                Messages.Send(script, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour script)
        {
            if (script.destroyed || !script.awoken || script.gameObject is null || !script.gameObject.activeInHierarchy || script.gameObject.InAsset)
            {
                return;
            }
            if (script.enabledValue)
            {
                Wake(script);
            }
            else
            {
                Sleep(script);
            }
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through the hierarchy when its active state in the hierarchy changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (wasActive != active && !go.InAsset)
            {
                Walk(go, active);
            }
        }

        static void Walk(GameObject go, bool activate)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script is null)
                {
                    continue;
                }
                if (activate)
                {
                    Wake(script);
                }
                else
                {
                    Sleep(script);
                    Coroutines.StopAll(script);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue)
                {
                    Walk(child.gameObject, activate);
                }
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (!(target is null))
            {
                pendingDestroys.Add(new KeyValuePair<Object, float>(target, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed || target.dying)
            {
                return;
            }
            if (target is GameObject)
            {
                DestroyGameObject((GameObject)target);
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            }
            else if (target is Component)
            {
                DestroyComponent((Component)target);
            }
            else
            {
                // Any other object, a ScriptableObject included, is only marked destroyed here: no
                // OnDisable or OnDestroy reaches it, while Unity sends both to a ScriptableObject
                // that is destroyed.
                target.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            go.dying = true;
            if (!go.InAsset)
            {
                if (go.activeInHierarchy)
                {
                    Walk(go, false);
                }
                SendDestroy(go);
            }
            Transform parent = go.transform.parentTransform;
            if (!(parent is null))
            {
                parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            MarkDestroyed(go);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (!(script is null) && script.awoken && !script.destroyed && !script.dying)
                {
                    script.dying = true;
                    Messages.Send(script, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SendDestroy(child.gameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour)
                {
                    Coroutines.StopAll((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        static void DestroyComponent(Component component)
        {
            component.dying = true;
            MonoBehaviour script = component as MonoBehaviour;
            if (!(script is null))
            {
                Sleep(script);
                if (script.awoken && !script.gameObject.InAsset)
                {
                    Messages.Send(script, "OnDestroy");
                }
                Coroutines.StopAll(script);
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
        }

        /// <summary>Runs the destroys that are due (those OnDestroy asks for included).</summary>
        internal static void FlushDestroys()
        {
            int i = 0;
            while (i < pendingDestroys.Count)
            {
                KeyValuePair<Object, float> entry = pendingDestroys[i];
                if (entry.Value <= Time.time)
                {
                    pendingDestroys.RemoveAt(i);
                    DestroyNow(entry.Key);
                }
                else
                {
                    i++;
                }
            }
        }

        internal static void Sweep()
        {
            gameObjects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(script => script.destroyed);
        }

        /// <summary>The live root objects that are not assets, in creation order.</summary>
        internal static List<GameObject> SceneRoots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in gameObjects)
            {
                if (!go.destroyed && go.transform.parentTransform is null && !go.isAsset)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static void Reset()
        {
            foreach (GameObject go in SceneRoots())
            {
                DestroyNow(go);
            }
            pendingDestroys.Clear();
            Sweep();
        }
    }
}
