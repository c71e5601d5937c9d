/*
 * Inputs for copying a top-level dimension column into the Mapping column of a data table.
 */
using System.Data;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateMappingsFromTopLevelDimension
{
    public class UpdateMappingsFromTopLevelDimensionCommand
    {
        public DataTable DataTable { get; set; }

        public string PropertyToMap { get; set; }

        public bool WasSyncItemCreated { get; set; }
    }
}
