/*
 * Turns a date conversion and a valid date range into SQL. Predicate matches rows whose converted
 * date lies inside the range, and ReportPredicate matches rows whose date is null or outside it.
 */
using Shared.Time;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class OutOfRangeDateFieldFilter
    {
        public OutOfRangeDateFieldFilter(IDateTargetSpecs specs, DateRange validTransactionDates)
        {
            // A null specs and a null fragment both throw ArgumentNullException.
            var testExpression = specs?.GenerateConversionFragment();
            if (testExpression == null) throw new System.ArgumentNullException(nameof(specs));

            TestExpression = testExpression;

            BetweenClause = $"between '{validTransactionDates.StartDate:yyyy-MM-dd}' and '{validTransactionDates.EndDate:yyyy-MM-dd}'";
        }

        private string TestExpression { get; }

        private string BetweenClause { get; }

        public string Predicate => $" {TestExpression} {BetweenClause}";

        public string ReportPredicate => $" {TestExpression} is null OR {TestExpression} not {BetweenClause}";
    }
}
