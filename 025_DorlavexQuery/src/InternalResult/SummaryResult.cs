/*
 * Serializable holder for one level's table, formats and statement details; both lists start empty
 * rather than null.
 */
using Dorlavex.FS.Models;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Query.InternalResult
{
    [System.Serializable]
    public class SummaryResult
    {
        public int Level { get; set; }
        public List<string> Formatting { get; set; } = new List<string>();
        public DataTable SummaryDataTable { get; set; }
        public List<StatementDetail> Details { get; set; } = new List<StatementDetail>();
    }
}
