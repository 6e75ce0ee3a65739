/*
 * Keeps one pool of inactive instances per poolable prefab. Instantiate reuses a pooled instance
 * and activates it, or clones the prefab when the pool is empty; Destroy deactivates a pooled
 * instance and returns it to its pool. Objects without a PoolableObject, or whose pool was
 * disposed, are cloned and destroyed normally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
    private static Dictionary<PoolableObject, ObjectPool> pools = new Dictionary<PoolableObject, ObjectPool>();

    /// <summary>
    /// Puts one inactive instance of the prefab in its pool.
    /// </summary>
    public static IEnumerator Preload(GameObject prefab)
    {
        ObjectPool pool = GetPool(prefab.GetComponent<PoolableObject>());
        pool.Release(pool.Create());
        yield break;
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        PoolableObject poolable = prefab.GetComponent<PoolableObject>();
        if (poolable == null)
            return Object.Instantiate(prefab);

        return GetPool(poolable).Take();
    }

    public static void Destroy(GameObject instance)
    {
        PoolableObject poolable = instance.GetComponent<PoolableObject>();
        ObjectPool pool;
        if (poolable != null && poolable.prefab != null && pools.TryGetValue(poolable.prefab, out pool))
            pool.Release(instance);
        else
            Object.Destroy(instance);
    }

    public static ObjectPool GetPool(PoolableObject prefabComponent)
    {
        ObjectPool pool;
        if (!pools.TryGetValue(prefabComponent, out pool))
        {
            pool = new ObjectPool(prefabComponent);
            pools.Add(prefabComponent, pool);
        }
        return pool;
    }

    public class ObjectPool
    {
        private PoolableObject prefab;
        private List<GameObject> inactive = new List<GameObject>();

        internal ObjectPool(PoolableObject prefab)
        {
            this.prefab = prefab;
        }

        public List<GameObject> GetInactiveObjects()
        {
            inactive.RemoveAll(o => o == null);
            return new List<GameObject>(inactive);
        }

        /// <summary>
        /// Destroys the pooled instances and forgets the pool; instances still in use are
        /// destroyed normally later.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < inactive.Count; i++)
            {
                if (inactive[i] != null)
                    Object.Destroy(inactive[i]);
            }
            inactive.Clear();
            pools.Remove(prefab);
        }

        internal GameObject Create()
        {
            GameObject instance = Object.Instantiate(prefab.gameObject);
            instance.GetComponent<PoolableObject>().prefab = prefab;
            return instance;
        }

        internal GameObject Take()
        {
            inactive.RemoveAll(o => o == null);
            GameObject instance;
            if (inactive.Count > 0)
            {
                instance = inactive[inactive.Count - 1];
                inactive.RemoveAt(inactive.Count - 1);
            }
            else
            {
                instance = Create();
            }
            instance.SetActive(true);
            return instance;
        }

        internal void Release(GameObject instance)
        {
            instance.SetActive(false);
            if (!inactive.Contains(instance))
                inactive.Add(instance);
        }
    }
}
