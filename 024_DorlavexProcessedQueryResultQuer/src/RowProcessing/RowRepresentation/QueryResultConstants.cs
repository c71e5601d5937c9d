namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation
{
    /// <summary>
    /// Paging defaults and level numbers of a nested query result.
    /// </summary>
    internal static class QueryResultConstants
    {
        /// <summary>
        /// Skip nothing.
        /// </summary>
        public const int NoSkip = 0;

        /// <summary>
        /// Take every row.
        /// </summary>
        public const int NoTake = 0;

        /// <summary>
        /// Level numbers; a nested data set names each level's table after its number.
        /// </summary>
        public static class FieldLevel
        {
            public const int One = 1;
        }
    }
}
