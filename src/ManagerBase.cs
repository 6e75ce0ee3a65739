/*
 * Base of every manager component. Universe calls Deserialize on each manager it creates before
 * any manager wakes; Manager<T> overrides it to register its shared Instance.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ManagerBase : MonoBehaviour
{
    public virtual void Deserialize()
    {
    }
}
