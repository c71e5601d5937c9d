/*
 * An immutable interval with a fixed start and an optional end; Span is the end minus the start,
 * or None while no end is set.
 */
using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Models
{
    public class TimeSpanBounds
    {
        private readonly DateTimeOffset _start;
        private readonly Maybe<DateTimeOffset> _end = Maybe<DateTimeOffset>.None;

        public TimeSpanBounds(DateTimeOffset start) 
        {
            _start = start;
        }

        public TimeSpanBounds(DateTimeOffset start, DateTimeOffset end)
        {
            // Equal times are allowed and give a zero Span; an end one second before the start
            // throws.
            if (end < start)
            {
                throw new ArgumentException("End time cannot be before start time.");
            }

            _start = start;
            _end = end;
        }
            
        /// <summary>
        /// Goes through the checking constructor and returns a new instance, leaving this one
        /// unchanged.
        /// </summary>
        public TimeSpanBounds EndAt(DateTimeOffset end)
        {
            return new TimeSpanBounds(_start, end);
        }

        public DateTimeOffset Start => _start;
        public Maybe<DateTimeOffset> End => _end;

        public Maybe<TimeSpan> Span => _end.Map(end => end - _start);
    }
}
