/*
 * Base of sub-assets that belong to another object: a ScriptableObject counterpart of
 * ComponentMonoBehaviour.
 */
using UnityEngine;

public abstract class ScriptableComponent : ScriptableObject
{
}
