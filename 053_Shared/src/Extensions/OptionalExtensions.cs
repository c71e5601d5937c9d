using CSharpFunctionalExtensions;

namespace Shared.Extensions
{
    public static class OptionalExtensions
    {
        /// <summary>
        /// The value, or null when there is none.
        /// </summary>
        public static T? ToNullable<T>(this Maybe<T> maybe) where T : struct => maybe.HasValue ? maybe.Value : (T?)null;
    }
}
