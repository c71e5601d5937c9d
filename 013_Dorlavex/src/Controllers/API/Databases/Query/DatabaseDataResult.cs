/*
 * Shapes query output for the API as either a successful result or an error result. A successful
 * result holds columns, a row tree, header rows, a total row count and cell comments. An error
 * result holds a reason and a message. FromTableResult copies a TableResult into the successful
 * shape and converts rows and header rows recursively. Cell comments start empty, and CellComments
 * fills them later for finance P&L queries.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.CellComments;
using Dorlavex.Models;

namespace Dorlavex.Controllers.API.Databases.Query
{
    public abstract class DatabaseDataResult
    {
        /// <summary>
        /// Column fields are copied one to one, except that Name becomes RawName. TotalRowCount is
        /// taken from the table result as given, not counted from Rows.
        /// </summary>
        public static DatabaseDataResult FromTableResult(TableResult tableResult)
        {
            return new DatabaseDataSuccessfulResult
            {
                Columns = tableResult.Columns.Select(c => new RawColumn
                {
                    ID = c.ID,
                    Title = c.Title,
                    RawName = c.Name,
                    Group = c.Group,
                    MomentName = c.MomentName,
                    Level = c.Level,
                    IsVariance = c.IsVariance,
                    IsVariancePercent = c.IsVariancePercent,
                }).ToArray(),
                Rows = tableResult.Rows.Select(IRowToRawRow).ToArray(),
                HeaderRows = tableResult.HeaderRows.Select(IRowToRawRow).ToArray(),
                TotalRowCount = tableResult.TotalRowCount,
            };
        }

        /// <summary>
        /// Recurses through ChildRows, so the whole hierarchy is copied. A null source ChildRows
        /// stays null here rather than taking the property's empty-list default.
        /// </summary>
        private static RawRow IRowToRawRow(Models.ProcessedQueryResult.IRow row)
        {
            return new RawRow()
            {
                ChildRows = row.ChildRows?.Select(IRowToRawRow).ToArray(),
                IsDerived = row.IsDerived,
                IsSummary = row.IsSummary,
                RawKey = row.Key,
                FormattedValues = row.FormattedValues,
                Values = row.Values,
                RawValues = row.RawValues
            };
        }
    }

    public class DatabaseDataErrorResult : DatabaseDataResult
    {
        public string ErrorReason { get; set; }
        public string Message { get; set; }
    }

    public class DatabaseDataSuccessfulResult : DatabaseDataResult
    {
        public int TotalRowCount { get; set; }
        /// <summary>
        /// Collections default to empty, so a freshly constructed result has no null collections.
        /// </summary>
        public IEnumerable<RawColumn> Columns { get; set; } = new List<RawColumn>();
        public IEnumerable<RawRow> Rows { get; set; } = new List<RawRow>();
        public IEnumerable<RawRow> HeaderRows { get; set; } = new List<RawRow>();
        public IEnumerable<CellCommentDto> CellComments { get; set; } = new List<CellCommentDto>();
    }

    public class RawColumn
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string RawName { get; set; }
        public string Group { get; set; }

        public string MomentName { get; set; }

        public int Level { get; set; }
        public bool IsVariance { get; set; }
        public bool IsVariancePercent { get; set; }
    }

    /// <summary>
    /// One row of the result tree. Child rows nest the next dimension's values beneath this row's
    /// key.
    /// </summary>
    public class RawRow
    {
        public IEnumerable<RawRow> ChildRows { get; set; } = new List<RawRow>();
        public bool IsDerived { get; set; }
        [System.Obsolete("Use IsDerived")]
        public bool IsSummary { get; set; }
        /// <summary>
        /// Used by CellComments as the selection value for this row.
        /// </summary>
        public string RawKey { get; set; }
        public Dictionary<string, string> FormattedValues { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Has no default, unlike the other dictionaries, so it is null unless set.
        /// </summary>
        public Dictionary<string, object> RawValues { get; set; }
    }
}
