using System.Linq;

namespace Shared.Extensions
{
    public static class ObjectEqualityExtensions
    {
        /// <summary>
        /// True when the value equals any of the candidates (object.Equals, so null matches null).
        /// </summary>
        public static bool EqualsOneOf<T>(this T value, params T[] values) => values.Any(v => Equals(v, value));
    }
}
