/*
 * Carries the result tables to change and the statement whose details choose which rows get their
 * signs flipped.
 */
using Dorlavex.FS.Models;
using ResultTables = Dorlavex.Query.Finance.Statement.ResultTables;

namespace Dorlavex.Query.Finance.Statement.SignAdjustment
{
    internal class AdjustSignsForCustomStatementCommand
    {
        internal ResultTables ResultTables { get; set; }
        internal StatementWithDetails Statement { get; set; }
    }
}
