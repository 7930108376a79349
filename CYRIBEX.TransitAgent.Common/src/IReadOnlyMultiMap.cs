/*
 * Key-value map contract with lookup, removal, a settable indexer, key and value views, and
 * enumeration as key-value pairs.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Common
{
    public interface IReadOnlyMultiMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        bool ContainsKey(TKey key);
        bool Remove(TKey key);
        bool TryGetValue(TKey key, out TValue value);
        TValue this[TKey key] { get; set; }
        ICollection<TKey> Keys { get; }
        IEnumerable<TValue> Values { get; }
    }
}
