/*
 * Copy helpers for callers about to change a collection or object, so the change does not reach
 * the original. The collection copies are shallow, so elements and values stay shared.
 * WillBeModified_DeepCopy clones the whole object graph through DeepCloner.
 */
using System.Collections.Generic;
using System.Linq;
using Force.DeepCloner;

namespace WELVALIA.Core
{
  internal static class CacheUtils
  {
    public static List<T> WillBeModified_CollectionShallowCopy<T>(List<T> orig)
    {
      return new List<T>(orig);
    }

    public static List<T> WillBeModified_CollectionShallowCopy<T>(IReadOnlyList<T> orig)
    {
      return new List<T>(orig);
    }

    public static Dictionary<K, V> WillBeModified_CollectionShallowCopy<K, V>(Dictionary<K, V> orig)
    {
      return new Dictionary<K, V>(orig);
    }

    public static Dictionary<K, V> WillBeModified_CollectionShallowCopy<K, V>(IReadOnlyDictionary<K, V> orig)
    {
      return orig.ToDictionary(kv => kv.Key, kv => kv.Value);
    }

    public static T WillBeModified_DeepCopy<T>(T orig)
    {
      return orig.DeepClone();
    }
  }
}
