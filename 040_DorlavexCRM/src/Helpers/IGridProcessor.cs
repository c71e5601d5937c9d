using System.Data;
using Shared.Helpers;

namespace Dorlavex.CRM.Helpers
{
    /// <summary>
    /// Runs a grid request against one CRM table: after Process, Result holds the requested page
    /// and TotalCount the number of rows that matched before paging.
    /// </summary>
    public interface IGridProcessor
    {
        DataTable Result { get; }

        int TotalCount { get; }

        void Process(GridRequest request);
    }
}
