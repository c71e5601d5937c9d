/*
 * Describes the period a query covers and is built fluently. WithPeriodType creates the instance,
 * and WithIsMonthToDate and AddPeriodInterval change that same instance and return it so calls can
 * be chained.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    class OverallQueryPeriod
    {
        private OverallQueryPeriod(int periodTypeId)
        {
            PeriodTypeId = periodTypeId;
        }

        public int PeriodTypeId { get; private set; }

        internal bool IsMonthToDate { get; private set; }
        /// <summary>
        /// Starts empty; intervals are kept in the order added, with no check for duplicates.
        /// </summary>
        internal IList<PeriodStartAndEnd> RequiredPeriodIntervals { get; private set; } = new List<PeriodStartAndEnd>();

        public static OverallQueryPeriod WithPeriodType(int periodTypeId)
        {
            return new OverallQueryPeriod(periodTypeId);
        }

        public OverallQueryPeriod WithIsMonthToDate(bool isMonthToDate)
        {
            IsMonthToDate = isMonthToDate;
            return this;
        }

        public OverallQueryPeriod AddPeriodInterval(PeriodStartAndEnd startAndEnd)
        {
            RequiredPeriodIntervals.Add(startAndEnd);
            return this;
        }
    }
}
