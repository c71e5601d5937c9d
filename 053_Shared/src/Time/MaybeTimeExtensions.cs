using System;
using CSharpFunctionalExtensions;

namespace Shared.Time
{
    /// <summary>
    /// Arithmetic on optional times: the result is None when the optional operand is None.
    /// </summary>
    public static class MaybeTimeExtensions
    {
        /// <summary>The span from <paramref name="start"/> to the end, when there is an end.</summary>
        public static Maybe<TimeSpan> Minus(this Maybe<DateTimeOffset> end, DateTimeOffset start) =>
            end.Map(value => value - start);

        /// <summary>The span with <paramref name="timeSpan"/> added, when there is a span.</summary>
        public static Maybe<TimeSpan> Add(this Maybe<TimeSpan> span, TimeSpan timeSpan) =>
            span.Map(value => value + timeSpan);
    }
}
