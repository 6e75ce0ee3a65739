/*
 * A serializable choice of asset by quality category: the reference for QualityManager's current
 * category, or the default one when that category has none.
 */
using System.Collections.Generic;

[System.Serializable]
public abstract class UQualityReference<T> where T : UnityEngine.Object
{
    [System.NonSerialized]
    protected Dictionary<QualityManager.Category, UWeakReference<T>> references;

    protected abstract UWeakReference<T> DefaultReference { get; }

    protected abstract Dictionary<QualityManager.Category, UWeakReference<T>> References { get; }

    public T Object
    {
        get
        {
            UWeakReference<T> reference;
            if (!References.TryGetValue(Manager<QualityManager>.Instance.CurrentCategory, out reference))
                reference = DefaultReference;
            return reference == null ? null : reference.Object;
        }
    }
}
