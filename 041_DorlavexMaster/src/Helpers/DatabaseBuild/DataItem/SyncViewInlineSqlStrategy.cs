/*
 * Inline SQL strategy that materialises with filters when the base class says it can. Otherwise it
 * copies the whole sync item table into a temporary table. In that case the result is successful
 * but marks the filters as not included, so they still have to be applied wherever the temp table
 * is read.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class SyncViewInlineSqlStrategy : AbstractInlineSqlStrategy
    {
        /// <summary>
        /// Kept here because the private unfiltered path below calls this repository directly.
        /// </summary>
        private readonly IBuildSchemaRepository _buildSchemaRepository;

        public SyncViewInlineSqlStrategy(
            ISyncSchemaRepository syncSchemaRepository, IBuildSchemaRepository buildSchemaRepository,
            DatabaseBuildTrace buildTrace, IBuildLogger buildLogger, DatabaseBuildTimings buildTimings,
            bool itemCanBeMaterialised) : base(
            syncSchemaRepository, buildSchemaRepository, buildTrace, buildLogger, buildTimings,
            itemCanBeMaterialised)
        {
            _buildSchemaRepository = buildSchemaRepository;
        }

        protected override MaterialisationResult Materialise(string syncItemTableName, string syncDbName, SyncItemUsage usage)
        {
            // Unlike SyncItemInlineSqlStrategy, an item whose filters cannot be applied still
            // succeeds, by falling back to the unfiltered copy.
            if (CanMaterialiseWithFilters(usage) == false)
                return MaterialiseWithoutFilters(syncItemTableName, usage);

            return MaterialiseWithFilters(syncItemTableName, syncDbName, usage);
        }

        private MaterialisationResult MaterialiseWithoutFilters(string syncItemTableName, SyncItemUsage usage)
        {
            string tempTableName = GetTemporaryTableName(usage);
            // Maybe None means the select-into has no where clause, so every row of the sync item
            // table is copied.
            var selectIntoStatement = new SelectIntoStatement(tempTableName, syncItemTableName, Maybe<string>.None);
            _buildSchemaRepository.CreateTempHashTable(selectIntoStatement);

            // The item is read from the temp table, and its filters are not yet applied.
            return new MaterialisationResult(
                WasSuccessful: true,
                TableName: tempTableName,
                IncludedFilters: false);
        }
    }
}
