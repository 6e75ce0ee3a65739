/*
 * Attaches a prefab path to a field; the path is set once in the constructor and is read-only
 * afterwards.
 */
using System;

/// <summary>
/// Only fields may carry it, at most once each.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class DefaultPrefabAttribute : Attribute
{
    string prefabPath;

    public DefaultPrefabAttribute(string prefabPath)
    {
        this.prefabPath = prefabPath;
    }

    public string PrefabPath
    {
        get
        {
            return this.prefabPath;
        }
    }
}
