using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.SortColumn.ColumnMatching;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.SortColumn
{
    /// <summary>
    /// Finds the column in a collection that best matches a description, or null when none matches.
    /// </summary>
    public interface IColumnDescriptionMatcher
    {
        ColumnMatchResult GetBestMatch(IEnumerable<ColumnDescription> descriptionCollection, ColumnDescription descriptionToMatch);
    }
}
