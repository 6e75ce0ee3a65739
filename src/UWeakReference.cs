/*
 * A serializable reference to an asset by its Resources path, loaded on first use so that the
 * asset is not held by the object that refers to it.
 */
using UnityEngine;

[System.Serializable]
public class UWeakReference<T> where T : UnityEngine.Object
{
    [SerializeField]
    protected string path = string.Empty;

    private T loaded;

    public T Object
    {
        get
        {
            if (loaded == null && !string.IsNullOrEmpty(path))
            {
                loaded = Load();
            }
            return loaded;
        }
    }

    protected virtual T Load()
    {
        return Resources.Load<T>(path);
    }
}
