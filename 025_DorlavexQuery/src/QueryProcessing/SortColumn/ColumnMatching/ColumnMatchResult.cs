using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching
{
    /// <summary>
    /// A candidate column and how well it matches the column sought; higher scores match better.
    /// </summary>
    public class ColumnMatchResult
    {
        public int MatchScore { get; set; }

        public ColumnDescription Column { get; set; }
    }
}
