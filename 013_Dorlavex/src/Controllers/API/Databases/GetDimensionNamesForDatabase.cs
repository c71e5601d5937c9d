/*
 * Collects the dimension names known for a database into one HashSet, so duplicates across sources
 * collapse. GetDimensionNames first checks that the database's cached metadata reports it as
 * available and throws otherwise. It then adds the titles of the latest project's dimensions.
 * Last, for each statement with a non-null top-level dimension, it adds that dimension and the
 * dimension columns of the statement's account-mapping sync item, when that item exists. Names are
 * added as stored, without the prefix helper used elsewhere.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Controllers.API.Databases
{
    public class GetDimensionNamesForDatabase
    {
        public GetDimensionNamesForDatabase(AppContext appContext)
        {
            AppContext = appContext;
        }

        public AppContext AppContext { get; }

        internal HashSet<string> GetDimensionNames(int databaseID)
        {
            AssertThatDatabaseIsAvailable(databaseID);

            var listOfDimensionNames = new HashSet<string>();
            AddProjectDimensionNames(listOfDimensionNames, databaseID);

            var statements = AppContext.StatementsService
                .GetStatementsByDatabaseID.Handle(new GetStatementsByDatabaseIDQuery
                {
                    DatabaseID = databaseID
                });

            var statementsWithTopLevelDimensions = statements.Where(s => s.TopLevelDimension != null);
            // The sync source name depends only on the database, so it is computed once. The item
            // name is derived per statement in AddSyncDimensionColumns.
            var sourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(databaseID);

            foreach (var statement in statementsWithTopLevelDimensions)
            {
                listOfDimensionNames.Add(statement.TopLevelDimension);

                AddSyncDimensionColumns(listOfDimensionNames, statement.ID, sourceName);
            }

            return listOfDimensionNames;
        }

        private void AddProjectDimensionNames(ISet<string> listOfDimensionNames, int databaseID)
        {
            var project = AppContext.Master.Version.GetLatestProjectByDatabaseID(databaseID);
            var dimensionTitles = project.Dimensions.Select(d => d.Title);

            foreach (var title in dimensionTitles)
            {
                listOfDimensionNames.Add(title);
            }
        }

        private void AddSyncDimensionColumns(HashSet<string> listOfDimensionNames, int statementID, string sourceName)
        {
            var itemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statementID);

            // A statement without a sync item contributes only its top-level dimension.
            if (AppContext.Master.Items.DoesItemForSourceExist(sourceName, itemName))
            {
                var dimensionColumns = GetDimensionColumnNames(sourceName, itemName);

                foreach (var column in dimensionColumns)
                {
                    listOfDimensionNames.Add(column.Name);
                }
            }
        }

        private void AssertThatDatabaseIsAvailable(int databaseID)
        {
            var databaseName = AppContext.Master.DatabaseRepository.GetByID(databaseID).Name;
            var metadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(databaseName);

            // The check runs before any names are gathered, so an unavailable database yields an
            // exception, not a partial set.
            if (!metadata.IsAvailable)
                throw new System.InvalidOperationException("The database is currently unavailable");
        }

        private IEnumerable<ColumnDto> GetDimensionColumnNames(string sourceName, string itemName)
        {
            var sourceItem = AppContext.Master.Items.GetBySourceNameAndItemName(sourceName, itemName);

            // Columns starting with "~~", plus AccountId and Mapping, are excluded, and whatever
            // remains counts as a dimension column. The query is lazy and runs when the caller
            // enumerates it.
            var columns = AppContext.Master.Items.GetColumns(sourceItem.ID)
                .Where(i => !i.Name.StartsWith("~~") && i.Name != "AccountId" && i.Name != "Mapping");

            return columns;
        }
    }
}
