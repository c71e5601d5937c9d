/*
 * Groups calculation transactions under the first day of their calendar month. One method returns
 * the groups sorted oldest first. The other reuses it, walks the groups newest first and passes
 * each group to a callback; it does nothing for null or empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Handlers
{
    internal static class Extensions
    {
        internal static IList<IGrouping<DateTime, CalculationTransaction>> GroupByCalendarMonth(this IEnumerable<CalculationTransaction> transactions)
        {
            // The key drops the day and the time, so transactions on 3 March and 28 March both
            // land under 1 March.
            return transactions
                .GroupBy(
                    transaction => new DateTime(transaction.Date.Year, transaction.Date.Month, 1)
                )
                .OrderBy(group => group.Key)
                .ToList();
        }

        internal static void IterateByMonthDescending(this IEnumerable<CalculationTransaction>? transactions, Action<IGrouping<DateTime, CalculationTransaction>> callback)
        {
            if (transactions == null || !transactions.Any())
            {
                return;
            }

            var monthGroups = transactions.GroupByCalendarMonth();

            foreach (IGrouping<DateTime, CalculationTransaction> month in monthGroups.Reverse())
            {
                if (month.Any())
                {
                    callback(month);
                }
            }
        }
    }
}
