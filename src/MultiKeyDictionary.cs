/*
 * A two-level dictionary in which each outer key maps to an inner dictionary of second keys to
 * values; reading an outer key creates its inner dictionary on demand.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    // dictinary[key]로 접근
    public new Dictionary<T2, T3> this[T1 key]
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Reading an absent key adds an empty inner dictionary, so a lookup also changes Count
            // and the key set. The new indexer applies only when called through this type.
            if (!ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }

            Dictionary<T2, T3> value;
            TryGetValue(key, out value);
            return value;
        }
    }

    // 키 컨테인
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> value;
        // TryGetValue leaves value null for a missing outer key, so this check adds no entry.
        TryGetValue(key1, out value);

        if (value == null)
            return false;

        return value.ContainsKey(key2);
    }
}
