/*
 * Looks up a key without throwing; a missing key, any indexer exception or a null stored value all
 * yield None.
 */
using System.Collections.Generic;


namespace WELVALIA.Utilities.Collections
{
    public static class DictionaryOptionExtensions
    {
        public static Option<TValue> GetOption<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return Option.Try(() => dictionary[key]);
        }
    }
}
