using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZalvaRel.Extensions
{
  public static class CollectionExtensions
  {
    /// <summary>
    /// The items as text separated by commas, for logs; for example "1,2,3". Null items are empty.
    /// </summary>
    public static string ToDelimitedString(this IEnumerable items)
    {
      return string.Join(",", items.Cast<object>());
    }

    /// <summary>
    /// True when the sequence is null or has no items.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
    {
      return items == null || !items.Any();
    }

    /// <summary>
    /// True when the sequence is not null and has at least one item.
    /// </summary>
    public static bool HasAny<T>(this IEnumerable<T> items)
    {
      return items != null && items.Any();
    }

    /// <summary>
    /// True when the sequence has at least one item.
    /// </summary>
    public static bool IsNotEmpty<T>(this IEnumerable<T> items)
    {
      return items.Any();
    }
  }
}
