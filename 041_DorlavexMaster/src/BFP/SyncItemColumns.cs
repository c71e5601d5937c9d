using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Master.BFP
{
    /// <summary>
    /// Class with definition of default column names and types, which will always be there.
    /// </summary>
    public static class SyncItemColumns
    {
        /// <summary>
        /// Name of the column, where correlationId is stored.
        /// </summary>
        public const string CORRELATION_ID = "CorrelationID";

        /// <summary>
        /// Name of the column, with period end dates stored.
        /// </summary>
        public const string PERIOD_END_DATE = "PeriodEndDate";

        /// <summary>
        /// Name of the column, with period start dates stored.
        /// </summary>
        public const string PERIOD_START_DATE = "PeriodStartDate";

        /// <summary>
        /// Type of the column for correlationId.
        /// </summary>
        public static readonly Type CORRELATION_ID_TYPE = typeof(string);

        /// <summary>
        /// Type of all dimension columns.
        /// </summary>
        public static readonly Type DIMENSION_TYPE = typeof(string);

        /// <summary>
        /// Type of all measure columns.
        /// </summary>
        public static readonly Type MEASURE_TYPE = typeof(decimal);

        /// <summary>
        /// Type of period dates columns, which is always datetime.
        /// </summary>
        public static readonly Type PERIOD_DATES_TYPE = typeof(DateTime);

        /// <summary>
        /// Creates a collection of data columns for the hard coded columns.
        /// </summary>
        public static IEnumerable<DataColumn> CreateDefault()
        {
            // Returns a new list on each call, so callers may add columns without affecting
            // others. Order is correlation id, period start, period end.
            return new List<DataColumn>
            {
                new DataColumn(CORRELATION_ID, CORRELATION_ID_TYPE),
                new DataColumn(PERIOD_START_DATE, PERIOD_DATES_TYPE),
                new DataColumn(PERIOD_END_DATE, PERIOD_DATES_TYPE)
            };
        }
    }
}
