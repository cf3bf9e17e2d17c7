using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Components.Framework.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> EmptyWhenNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static IEnumerable<T> OfTypeOrEmptyWhenNull<T>(this IEnumerable source)
        {
            return source == null ? Enumerable.Empty<T>() : source.OfType<T>();
        }
    }
}
