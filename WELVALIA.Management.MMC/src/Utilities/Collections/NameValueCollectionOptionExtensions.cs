/*
 * Reads a named value as an Option; a missing key and an empty string both give None, and anything
 * else becomes Some.
 */
using System.Collections.Specialized;


namespace WELVALIA.Utilities.Collections
{
    public static class NameValueCollectionOptionExtensions
    {
        public static Option<string> GetOption(this NameValueCollection nameValueCollection, string key)
        {
            if (!string.IsNullOrEmpty(nameValueCollection.Get(key)))
            {
                return Option.Create(nameValueCollection.Get(key));
            }

            return new None<string>();
        }
    }
}
