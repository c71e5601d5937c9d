/*
 * Pairs a statement with its detail rows, as loaded by GetSourceStatementWithDetails and then used
 * by PerformClone.
 */
using System.Collections.Generic;
using Dorlavex.FS.Models;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning
{
    internal class SourceStatementWithDetails
    {
        internal Statement Statement { get; set; }
        internal IEnumerable<StatementDetail> StatementDetails { get; set; }
    }
}
