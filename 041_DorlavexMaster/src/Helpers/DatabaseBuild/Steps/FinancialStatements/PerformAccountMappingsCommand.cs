/*
 * Holds the inputs for PerformAccountMappings. LogMapping reads them too, and they are copied
 * field by field into ApplyAccountMappingsCommand.
 */
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class PerformAccountMappingsCommand
    {
        public IWrappedDBConnection BuildDatabaseConnection { get; set; }
        public IItemContext ItemContext { get; set; }
        public IBuildLogger Logger { get; set; }
        public Project Project { get; set; }
        public string StatementName { get; set; }
        public string SyncItemName { get; set; }
        public string SyncItemSource { get; set; }
        /// <summary>
        /// TopLevelDimension names the dimension to map and also appears in the final log message.
        /// </summary>
        public string TopLevelDimension { get; set; }
    }
}
