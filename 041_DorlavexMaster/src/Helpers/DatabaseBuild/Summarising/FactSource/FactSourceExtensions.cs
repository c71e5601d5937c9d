/*
 * Classifies a fact source by its SummarisationLevel, and PeriodTypeAndDimensions also counts as
 * summarised by period type. For example, a PeriodTransactionView passes both period checks, a
 * QuantaPeriodTable passes only IsSummarisedByPeriodType, and only level None is treated as not
 * summarised.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal static class FactSourceExtensions
    {
        public static bool IsSummarisedByPeriodType(this IFactSource factSource)
        {
            return factSource.SummarisationLevel == SummarisationLevel.PeriodType || factSource.SummarisationLevel == SummarisationLevel.PeriodTypeAndDimensions;
        }

        public static bool IsSummarisedByPeriodTypeAndDimensions(this IFactSource factSource)
        {
            return factSource.SummarisationLevel == SummarisationLevel.PeriodTypeAndDimensions;
        }

        public static bool IsNotSummarised(this IFactSource factSource)
        {
            return factSource.SummarisationLevel == SummarisationLevel.None;
        }

        public static bool IsAlreadySummarised(this IFactSource factSource)
        {
            return !IsNotSummarised(factSource);
        }
    }
}
