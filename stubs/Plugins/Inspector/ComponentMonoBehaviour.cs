// Stand-in for the Advanced Inspector plug-in's ComponentMonoBehaviour: a sub-component owned by another behaviour on the same GameObject.
using System;
using System.Reflection;
using UnityEngine;

public abstract class ComponentMonoBehaviour : MonoBehaviour
{
    [SerializeField]
    private MonoBehaviour owner;

    /// <summary>
    /// The behaviour that owns and drives this sub-component.
    /// </summary>
    public MonoBehaviour Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    /// <summary>
    /// Adds a copy of this sub-component to the same GameObject, with the same owner and its
    /// serialized fields copied; the sub-components it owns are copied too, owned by the copy.
    /// </summary>
    public ComponentMonoBehaviour Instantiate()
    {
        ComponentMonoBehaviour copy = (ComponentMonoBehaviour)gameObject.AddComponent(GetType());
        for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)))
                {
                    continue;
                }
                object value = field.GetValue(this);
                ComponentMonoBehaviour owned = value as ComponentMonoBehaviour;
                if (owned != null && owned.Owner == this)
                {
                    owned = owned.Instantiate();
                    owned.Owner = copy;
                    value = owned;
                }
                field.SetValue(copy, value);
            }
        }
        return copy;
    }

    /// <summary>
    /// The same copy, owned by the given behaviour.
    /// </summary>
    public ComponentMonoBehaviour Instantiate(MonoBehaviour owner)
    {
        ComponentMonoBehaviour copy = Instantiate();
        copy.Owner = owner;
        return copy;
    }

    /// <summary>
    /// Destroys this sub-component now, with the sub-components it owns.
    /// </summary>
    public void Erase()
    {
        for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                ComponentMonoBehaviour owned = field.GetValue(this) as ComponentMonoBehaviour;
                if (owned != null && owned.Owner == this)
                {
                    owned.Erase();
                }
            }
        }
        DestroyImmediate(this);
    }
}
