using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen.Util
{
  public static class CollectionUtil
  {
    /// <summary>
    /// The value under key, or the default (null) when the key is absent.
    /// </summary>
    public static TValue TryGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
    {
      TValue value;
      dictionary.TryGetValue(key, out value);
      return value;
    }

    public static void addAll<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      foreach (T item in items)
        collection.Add(item);
    }

    public static void removeAll<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      foreach (T item in items)
        collection.Remove(item);
    }

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      collection.addAll(items);
    }

    /// <summary>
    /// Entries of items replace entries of the dictionary with the same key.
    /// </summary>
    public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
                                              IEnumerable<KeyValuePair<TKey, TValue>> items)
    {
      foreach (KeyValuePair<TKey, TValue> item in items)
        dictionary[item.Key] = item.Value;
    }

    public static string FirstUpper(this string s)
    {
      return s.Length == 0 ? s : char.ToUpper(s[0]) + s.Substring(1);
    }
  }
}
