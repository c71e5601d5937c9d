using System;

namespace Shared.Time
{
    /// <summary>
    /// A period from <see cref="StartDate"/> to <see cref="EndDate"/>; two ranges with the same dates are equal.
    /// </summary>
    public record DateRange
    {
        public DateRange(DateTime startDate, DateTime endDate)
        {
            if (endDate < startDate)
                throw new ArgumentException($"The end date {endDate:yyyy-MM-dd} is before the start date {startDate:yyyy-MM-dd}.", nameof(endDate));

            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; }
        public DateTime EndDate { get; }

        public bool Contains(DateTime date) => date >= StartDate && date <= EndDate;
    }
}
