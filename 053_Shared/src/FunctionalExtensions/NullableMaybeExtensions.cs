using CSharpFunctionalExtensions;

namespace Shared.FunctionalExtensions
{
    public static class NullableMaybeExtensions
    {
        /// <summary>
        /// A value for a set nullable, None for null.
        /// </summary>
        public static Maybe<T> ToMaybe<T>(this T? value) where T : struct
        {
            return value.HasValue ? Maybe<T>.From(value.Value) : Maybe<T>.None;
        }
    }
}
