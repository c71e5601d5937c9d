using System.Collections.Generic;
using Dorlavex.Models.ProcessedQueryResult;

namespace Dorlavex.ProcessedQueryResult
{
    /// <summary>
    /// A processed query result: its columns, header rows and rows.
    /// </summary>
    public interface ITableResult
    {
        List<IColumn> Columns { get; }

        List<IRow> HeaderRows { get; }

        List<IRow> Rows { get; }
    }
}
