/*
 * Extension method that joins a sequence of strings with a separator, so string.Join can be
 * chained.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Data
{
    public static class Utilities
    {
        public static string Join(this IEnumerable<string> strings, string separator)
        {
            return string.Join(separator, strings);
        }

    }
}
