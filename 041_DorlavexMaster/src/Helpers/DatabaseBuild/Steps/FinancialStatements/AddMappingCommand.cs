/*
 * Carries the inputs shared by the account, top-level and additional dimension mapping handlers.
 * Each handler adds its mapping to dataItem.
 */
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    public class AddMappingCommand
    {
        /// <summary>
        /// ApplyAccountMappings sets this only for the additional dimension step, which uses it for
        /// its insert.
        /// </summary>
        public IWrappedDBConnection BuildDatabaseConnection { get; set; }
        public DataItems dataItem { get; set; }
        public IItemContext ItemContext { get; set; }
        public IBuildLogger Logger { get; set; }
        public Models.Project.Project Project { get; set; }
        public string StatementName { get; set; }
        public string SyncItemName { get; set; }
        public string SyncItemSource { get; set; }
        /// <summary>
        /// AddTopLevelDimensionMapping reads this value and finds the dimension by title, ignoring
        /// case.
        /// </summary>
        public string TopLevelDimension { get; set; }

    }
}
