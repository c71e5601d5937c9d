using System.Collections.Generic;
using System.Data;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Rebates.Helpers
{
    /// <summary>
    /// Keeps a project's posted and unposted results tables in line with the database metadata.
    /// </summary>
    public interface IResultsTableManager
    {
        void CreateOrUpdateResultsTables(int projectId, DatabaseMetadata metadata);

        void CheckTableColumns(int projectId, IList<DataColumn> resultsColumns, string username, DatabaseMetadata metadata);
    }
}
