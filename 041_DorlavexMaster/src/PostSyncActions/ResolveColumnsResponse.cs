using System.Collections.Generic;
using Dorlavex.Models;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// The columns a post-sync action's SQL returns.
    /// </summary>
    public class ResolveColumnsResponse
    {
        public List<TableResult.Column> Columns { get; set; }
    }
}
