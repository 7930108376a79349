/*
 * Stores several values per key as a dictionary of lists. Add appends to a key's list, while
 * TryGetValue and the indexer return only the first value added for that key. Values and
 * enumeration yield every stored value. Example: after Add("a",1) and Add("a",2), TryGetValue
 * gives 1, Values yields 1 and 2, and enumeration yields (a,1) and (a,2). Remove drops the key
 * together with all of its values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CYRIBEX.TransitAgent.Common;

public class MultiMap<TKey, TValue> : IReadOnlyMultiMap<TKey, TValue>
{
    private readonly Dictionary<TKey, List<TValue>> _dictionary = new();

    public void Add(TKey key, TValue value)
    {
        List<TValue> valuesList;
        // The first Add for a key creates its list; later Adds append to that same list.
        if (_dictionary.ContainsKey(key))
        {
            valuesList = _dictionary[key];
        }
        else
        {
            valuesList = new List<TValue>();
            _dictionary.Add(key, valuesList);
        }

        valuesList.Add(value);
    }

    public bool ContainsKey(TKey key)
    {
        return _dictionary.ContainsKey(key);
    }

    public bool Remove(TKey key)
    {
        return _dictionary.Remove(key);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (_dictionary.TryGetValue(key, out var values))
        {
            // A key whose list is null or empty is reported as absent, so the indexer throws
            // KeyNotFoundException for it.
            if (values == null || values.Count == 0)
            {
                value = default;
                return false;
            }

            value = values.FirstOrDefault();
            return true;
        }

        value = default;
        return false;
    }

    public TValue this[TKey key]
    {
        get
        {
            if (!TryGetValue(key, out var value))
            {
                throw new KeyNotFoundException();
            }

            return value;
        }
        set => throw new NotImplementedException();
    }

    /// <summary>
    /// Keys returns the dictionary's own key collection, so it reflects later Add and Remove calls.
    /// </summary>
    public ICollection<TKey> Keys => _dictionary.Keys;
    public IEnumerable<TValue> Values => _dictionary
        .Where(pair => pair.Value != null && pair.Value.Count != 0)
        .SelectMany(pair => pair.Value);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        foreach (var pair in _dictionary)
        {
            if (pair.Value == null)
                continue;
            
            foreach (var value in pair.Value)
            {
                yield return new KeyValuePair<TKey, TValue>(pair.Key, value);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
