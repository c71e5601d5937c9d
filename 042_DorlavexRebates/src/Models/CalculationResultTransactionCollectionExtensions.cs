/*
 * Turns result transactions into a DataTable: the template's columns are cloned without its rows,
 * four standard columns are added if absent, and each transaction fills one row from its
 * Properties and its rebate amounts.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Rebates.Models;

public static class CalculationResultTransactionCollectionExtensions
{
    public static DataTable ToTransactionDetailsTable(this IEnumerable<CalculationResultTransaction> transactions, DataTable template)
    {
        var table = template.Clone();
        // When doing Retrospective calculations, we need all the columns in this table to work.. but I dont want to touch template
        AddStandardColumns(table);
        foreach (var transaction in transactions)
        {
            var newRow = table.NewRow();

            // Every key in Properties must name a column of the table, or the row indexer throws.
            foreach (string entry in transaction.Properties.Keys)
                newRow[entry] = transaction.Properties[entry];
            newRow["FixedAmount"] = transaction.FixedRebateAmount ?? 0.00m;
            newRow["PercentageBasedAmount"] = transaction.PercentageRebateAmount ?? 0.00m;
            // A null SplitRatio gives a null decimal?, which boxes to null, so DBNull.Value is
            // stored; a ratio of 0.25 is stored as 25.
            newRow["BracketSplitPercentage"] = (object)(transaction.SplitRatio * 100) ?? DBNull.Value;

            table.Rows.Add(newRow);
        }

        return table;
    }

    /// <summary>
    /// Columns already present in the template keep their own type.
    /// </summary>
    private static void AddStandardColumns(DataTable table)
    {
        if (!table.Columns.Contains("FixedAmount"))
            table.Columns.Add("FixedAmount", typeof(decimal));
        if (!table.Columns.Contains("PercentageBasedAmount"))
            table.Columns.Add("PercentageBasedAmount", typeof(decimal));
        if (!table.Columns.Contains("BracketSplitPercentage"))
            table.Columns.Add("BracketSplitPercentage", typeof(decimal));
        if (!table.Columns.Contains("UnpostedID"))
            table.Columns.Add("UnpostedID", typeof(int));
    }
}
