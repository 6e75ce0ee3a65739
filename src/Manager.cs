/*
 * Each subclass keeps one shared Instance, null until Deserialize runs on an object of it.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class Manager<T> : ManagerBase where T : Manager<T>
{
    private static T instance;

    public static T Instance
    {
        get
        { 
            return instance; 
        }
    }
    
    public override void Deserialize()
    {
        instance = (T)this;
    }
}
