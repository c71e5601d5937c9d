/*
 * ApplyAccountMappings copies subsets of these inputs into each AddMappingCommand it builds.
 * Logger, StatementName and BuildDatabaseConnection go only to the additional dimension step.
 */
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class ApplyAccountMappingsCommand
    {
        public IWrappedDBConnection BuildDatabaseConnection { get; set; }
        public IItemContext ItemContext { get; set; }
        public IBuildLogger Logger { get; set; }
        public Project Project { get; set; }
        public string StatementName { get; set; }
        public string SyncItemName { get; set; }
        public string SyncItemSource { get; set; }
        public string TopLevelDimension { get; set; }
    }
}
