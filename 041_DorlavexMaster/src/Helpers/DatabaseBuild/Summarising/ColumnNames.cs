namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising
{
    /// <summary>Defines the names of columns in the periodSummary tables in the Sync database.</summary>
    internal static class ColumnNames
    {
        /// <summary>
        /// These must match the actual column names in the sync periodSummary tables, since they
        /// are used to build SQL.
        /// </summary>
        public const string STREAMS_ID = "StreamsID";
        public const string MOMENT = "Moment";
        public const string PERIOD_INDEX = "PeriodIndex";
        public const string RECORD_COUNT = "RecordCount";
        public const string COUNT_BIG = "CountBig";
    }
}
