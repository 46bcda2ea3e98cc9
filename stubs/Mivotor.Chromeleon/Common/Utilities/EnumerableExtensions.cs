// Stand-in for the enumerable extensions of Mivotor.Common.Utilities (host kit): SafeToList, ToDelimitedString.
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.Utilities
{
    public static class EnumerableExtensions
    {
        /// <summary>A list of the items; an empty list for null.</summary>
        public static List<T> SafeToList<T>(this IEnumerable<T> items)
        {
            return items?.ToList() ?? new List<T>();
        }

        /// <summary>The items joined with the delimiter; empty for null.</summary>
        public static string ToDelimitedString<T>(this IEnumerable<T> items, string delimiter = ", ")
        {
            return items == null ? string.Empty : string.Join(delimiter, items);
        }
    }
}
