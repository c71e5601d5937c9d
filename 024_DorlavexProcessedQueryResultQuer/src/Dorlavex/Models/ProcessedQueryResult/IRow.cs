using System.Collections.Generic;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;

namespace Dorlavex.Models.ProcessedQueryResult
{
    /// <summary>
    /// A row of a processed query result: its cell values keyed by column ID, and its child rows.
    /// </summary>
    public interface IRow
    {
        string Key { get; }

        int Index { get; }

        int Level { get; set; }

        Dictionary<string, string> Values { get; }

        Dictionary<string, string> FormattedValues { get; }

        Dictionary<string, object> RawValues { get; }

        List<IRow> ChildRows { get; }

        bool IsDerived { get; set; }

        bool IsSpacer { get; }

        bool IsHeading { get; }

        bool IsSummary { get; set; }

        bool HasChildRows { get; set; }

        HeaderRowType HeaderRowType { get; }
    }
}
