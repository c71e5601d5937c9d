/*
 * Reorders a statement table's rows by the Sequence of the statement detail whose Name matches
 * each row's Code. Rows with no match get int.MaxValue, and because OrderBy is stable they keep
 * their original order at the end.
 */
using Dorlavex.FS.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.Finance;

public class StatementDataTableSorter
{
    public StatementDataTableSorter(IEnumerable<StatementDetail> statementDetails, DataTable dataTable)
    {
        StatementDetails = statementDetails;
        DataTable = dataTable;
    }

    private IEnumerable<StatementDetail> StatementDetails { get; }
    private DataTable DataTable { get; }

    public DataTable Result()
    {
        var rows = DataTable.AsEnumerable().ToList();
        if (!rows.Any())
        {
            // CopyToDataTable throws on an empty sequence, so an empty copy of the schema is
            // returned instead.
            return DataTable.Clone(); //Nothing to sort
        }

        return rows.OrderBy(GetOrderBySequenceValue).CopyToDataTable();
    }

    private int GetOrderBySequenceValue(DataRow row)
    {
        return StatementDetails.SingleOrDefault(d => d.Name == row["Code"].ToString())?.Sequence ?? int.MaxValue;
    }
}
