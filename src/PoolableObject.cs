/*
 * Marks a prefab whose instances ObjectPoolController recycles; an instance remembers the prefab
 * component whose pool it came from.
 */
using System;
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    [NonSerialized]
    internal PoolableObject prefab;
}
