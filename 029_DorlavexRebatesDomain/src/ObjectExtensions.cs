/*
 * Uses static object.Equals, so two nulls count as a match.
 */
using System.Linq;

namespace Dorlavex.Rebates.Domain
{
    public static class ObjectExtensions
    {
        public static bool EqualsOneOf<T>(this T value, params T[] values)
        {
            return values.Any(v => Equals(v, value));
        }
    }
}
