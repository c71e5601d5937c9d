using Shared.Time;

namespace Shared
{
    public static partial class Constants
    {
        /// <summary>
        /// Every transaction date, MinTransactionDate to MaxTransactionDate.
        /// </summary>
        public static DateRange DefaultTransactionDateRange => new DateRange(MinTransactionDate, MaxTransactionDate);
    }
}
