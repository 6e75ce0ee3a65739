// Stand-in for the Advanced Inspector plug-in's UDictionary: a dictionary that Unity can serialize, kept as two parallel lists.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
    [SerializeField]
    private List<TKey> keys = new List<TKey>();

    [SerializeField]
    private List<TValue> values = new List<TValue>();

    public int Count
    {
        get { return keys.Count; }
    }

    public TValue this[TKey key]
    {
        get
        {
            int index = keys.IndexOf(key);
            if (index < 0)
            {
                throw new KeyNotFoundException(key.ToString());
            }
            return values[index];
        }
        set
        {
            int index = keys.IndexOf(key);
            if (index < 0)
            {
                keys.Add(key);
                values.Add(value);
            }
            else
            {
                values[index] = value;
            }
        }
    }

    public void Add(TKey key, TValue value)
    {
        if (keys.Contains(key))
        {
            throw new ArgumentException("An item with the same key has already been added: " + key);
        }
        keys.Add(key);
        values.Add(value);
    }

    public bool ContainsKey(TKey key)
    {
        return keys.Contains(key);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        int index = keys.IndexOf(key);
        value = index < 0 ? default(TValue) : values[index];
        return index >= 0;
    }

    /// <summary>
    /// Reorders the entries by key.
    /// </summary>
    public void SortKeys()
    {
        List<int> order = new List<int>();
        for (int i = 0; i < keys.Count; i++)
        {
            order.Add(i);
        }
        List<TKey> oldKeys = keys;
        order.Sort((a, b) => Comparer<TKey>.Default.Compare(oldKeys[a], oldKeys[b]));

        List<TKey> sortedKeys = new List<TKey>();
        List<TValue> sortedValues = new List<TValue>();
        foreach (int i in order)
        {
            sortedKeys.Add(keys[i]);
            sortedValues.Add(values[i]);
        }
        keys = sortedKeys;
        values = sortedValues;
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        for (int i = 0; i < keys.Count; i++)
        {
            yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
