/*
 * The scene's root object. On Awake it becomes the shared Instance that runs coroutines for
 * static code, survives scene loads and creates one child per concrete manager class of its
 * assembly, named after the class. The children are built inactive: each gets its null
 * DefaultPrefab fields loaded from Resources and is deserialized, and only then are they all
 * activated, so every Instance is set before any manager's Awake runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Universe : MonoBehaviour
{
    private static Universe instance;

    public static Universe Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        List<GameObject> created = new List<GameObject>();
        foreach (Type type in typeof(Universe).Assembly.GetTypes())
        {
            if (type.IsAbstract || type.ContainsGenericParameters || !typeof(ManagerBase).IsAssignableFrom(type))
                continue;

            created.Add(Create(type, this.transform).gameObject);
        }

        for (int i = 0; i < created.Count; i++)
        {
            created[i].SetActive(true);
        }
    }

    /// <summary>
    /// Creates, deserializes and activates one manager of the given type on demand, under the
    /// Universe when there is one.
    /// </summary>
    public static void EditorLoad(Type managerType)
    {
        ManagerBase manager = Create(managerType, instance != null ? instance.transform : null);
        manager.gameObject.SetActive(true);
    }

    // Builds an inactive object holding the manager, with its defaults filled and Deserialize called.
    private static ManagerBase Create(Type type, Transform parent)
    {
        GameObject go = new GameObject(type.Name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);

        ManagerBase manager = (ManagerBase)go.AddComponent(type);
        for (Type t = type; t != null && t != typeof(ManagerBase); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                DefaultPrefabAttribute attribute = (DefaultPrefabAttribute)Attribute.GetCustomAttribute(field, typeof(DefaultPrefabAttribute));
                if (attribute == null || (field.GetValue(manager) as UnityEngine.Object) != null)
                    continue;

                // A component-typed field refers to that component on the prefab's root.
                UnityEngine.Object asset = Resources.Load(attribute.PrefabPath);
                if (asset is GameObject && typeof(Component).IsAssignableFrom(field.FieldType))
                    asset = ((GameObject)asset).GetComponent(field.FieldType);

                if (asset != null && field.FieldType.IsInstanceOfType(asset))
                    field.SetValue(manager, asset);
            }
        }

        // What the scene held on this manager's object.
        PlaceholderPrefab.ApplyFile(go, "Managers/" + type.Name);
        manager.Deserialize();
        return manager;
    }
}
