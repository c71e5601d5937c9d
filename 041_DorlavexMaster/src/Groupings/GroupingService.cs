/*
 * Manages grouping dimensions and their mappings for a database and keeps the design side in step.
 * Create and Update fill in a default unclassified label and validate the name before writing.
 * Creating either starts a new grouping through the design service or adds the dimension to the
 * parent's existing grouping and rebuilds its item. Deletes and renames also rebuild the item,
 * while mapping changes only replace stored mappings and touch the grouping's modified time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.FS.Entities;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.Exceptions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Groupings
{
    public class GroupingService : IGroupingService
    {
        private readonly IDesignService _designService;
        private readonly IFSEntities _fsEntities;
        private readonly IGroupingContext _groupingContext;
        private readonly IGroupingDimensionContext _groupingDimensionContext;
        private readonly IGroupingMappingContext _groupingMappingContext;
        private readonly IIsolatedReadCommittedSyncSqlConnectionFactory _syncSqlConnectionFactory;
        private readonly IVersionContext _versionContext;
        
        public GroupingService(
            IDesignService designService,
            IFSEntities fsEntities,
            IGroupingContext groupingContext,
            IGroupingDimensionContext groupingDimensionContext,
            IGroupingMappingContext groupingMappingContext,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            IVersionContext versionContext
            )
        {
            _designService = designService;
            _fsEntities = fsEntities;
            _groupingContext = groupingContext;
            _groupingDimensionContext = groupingDimensionContext;
            _groupingMappingContext = groupingMappingContext;
            _designService = designService;
            _syncSqlConnectionFactory = syncSqlConnectionFactory;
            _versionContext = versionContext;
        }
        
        /// <summary>
        /// Mappings are stored last, after either branch has saved the dimension, because they are
        /// keyed by model.ID.
        /// </summary>
        public void Create(int databaseId, Guid parentDimensionGlobalId, GroupingDimensionWithMappings model) 
        {
            Normalize(model);
            ValidateDimensionName(databaseId, model);
            // The existing grouping is looked up by the parent dimension's global id alone.
            var existingGrouping = _groupingContext.GetOrDefaultByDimensionGlobalID(parentDimensionGlobalId);
            if (existingGrouping == null)
            {
                // In DesignService this also saves model as the grouping's first dimension, so
                // model.ID is set before the mappings are written.
                _designService.CreateGrouping(databaseId, parentDimensionGlobalId, model);
            }
            else
            {
                model.GroupingID = existingGrouping.ID;
                _groupingDimensionContext.Create(model);
                _designService.UpdateItem(existingGrouping.ID);
            }
            _groupingMappingContext.Create(model.ID, model.Mappings);
        }

        public void Delete(int groupingDimensionId)
        {
            // GroupingID is read before the row is deleted, since it cannot be fetched afterwards;
            // the item is then rebuilt without that dimension's column.
            var groupingId = _groupingDimensionContext.Get(groupingDimensionId).GroupingID;
            _groupingDimensionContext.Delete(groupingDimensionId);
            _designService.UpdateItem(groupingId);
        }

        public List<GroupingWithDimensions> GetAll(int databaseID) => _groupingContext.GetAll(databaseID);

        /// <summary>
        /// Only Name and Unclassified are copied onto the stored row, so any other values in model,
        /// such as GroupingID, are ignored.
        /// </summary>
        public void Update(GroupingDimension model)
        {
            Normalize(model);
            var existing = _groupingDimensionContext.Get(model.ID);
            var grouping = _groupingContext.Get(existing.GroupingID);
            ValidateDimensionName(grouping.DatabaseID, model);
            existing.Name = model.Name;
            existing.Unclassified = model.Unclassified;
            _groupingDimensionContext.Update(existing);
            _designService.UpdateItem(grouping.ID);
        }

        /// <summary>
        /// Replaces all of the dimension's mappings by deleting and recreating them, so an empty
        /// collection leaves none. Item columns do not change, so only Modified is stamped.
        /// </summary>
        public void UpdateMappings(int groupingDimensionId, ICollection<GroupingMapping> models)
        {
            var existing = _groupingDimensionContext.Get(groupingDimensionId);
            _groupingMappingContext.Delete(groupingDimensionId);
            _groupingMappingContext.Create(groupingDimensionId, models);
            _designService.UpdateModified(existing.GroupingID);
        }

        private static void Normalize(GroupingDimension model)
        {
            if (string.IsNullOrWhiteSpace(model.Unclassified))
            {
                // The placeholder replaces null, empty and whitespace-only labels.
                model.Unclassified = "###";
            }
        }

        /// <summary>
        /// Checks are case-insensitive. A stored dimension (ID &gt; 0) drops its current name from
        /// the list, so renaming Region to region passes. A new dimension named like a project
        /// dimension, a statement's top-level dimension or a mapping-table column fails with
        /// NOT_UNIQUE. Reserved names fail next.
        /// </summary>
        public void ValidateDimensionName(int databaseId, GroupingDimension model)
        {
            var dimensionNames = GetDimensionNames(databaseId);

            if (model.ID > 0)
            {
                var existingName = _groupingDimensionContext.Get(model.ID).Name;
                dimensionNames = dimensionNames.Where(name => !name.Equals(existingName, StringComparison.OrdinalIgnoreCase));
            }
 
            if (dimensionNames.Any(name => name.Equals(model.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new NotValidException("GroupingDimension", "Name", "NOT_UNIQUE");
            }

            if (GroupingConstants.ReservedGroupingNames.Any(reservedName => reservedName.Equals(model.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new NotValidException("GroupingDimension", "Name", "MustNotBeAReservedWord");
            }
        }

        private IEnumerable<string> GetDimensionNames(int databaseId)
        {
            // Only the latest project version for the database supplies dimension names.
            var projectDimensionNames = _versionContext.GetLatestProjectByDatabaseID(databaseId)
                .Dimensions
                .Select(d => d.Name);

            // Deleted statements are excluded, and the array is materialized once so the top-level
            // names and table names below come from the same list.
            var statements = _fsEntities.Statements
                .Where(s => s.DatabaseID == databaseId && !s.IsDeleted)
                .ToArray();

            var topLevelDimensionNames = statements.Select(s => s.TopLevelDimension);

            // Each statement maps to one account-mapping table, named by joining the source name
            // and the item name with an underscore.
            var accountMappingTableNames = statements.Select(s =>
                AccountMappingSyncDetails.GetAccountMappingSyncSourceName(databaseId) + "_" + AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(s.ID));

            // Table names become @tableName0, @tableName1 and so on, passed as parameters rather
            // than written into the SQL text.
            var tableNameParameters = accountMappingTableNames
                .Select((name, index) => new SqlParameter("@tableName" + index, name))
                .ToArray();

            // AccountId, Mapping, SyncRowNumber and columns starting with ~~ are excluded, so only
            // the remaining mapping-table columns count as taken names.
            var where = "WHERE c.TABLE_NAME IN ("
                        + string.Join(", ", tableNameParameters.Select(p => p.ParameterName))
                        + ")\r\n"
                        + "AND C.COLUMN_NAME NOT IN (\r\n"
                        + "    'AccountId'\r\n"
                        + "    ,'Mapping'\r\n"
                        + "    ,'SyncRowNumber'\r\n"
                        + "    )\r\n"
                        + "AND c.COLUMN_NAME NOT LIKE '~~%'";

            var sql = "SELECT c.COLUMN_NAME\r\n" +
                      "FROM INFORMATION_SCHEMA.COLUMNS c\r\n" +
                      where;

            IEnumerable<string> GetColumnNames()
            {
                // With no statements the IN list would be empty, which SQL Server rejects, so the
                // query is skipped.
                if (tableNameParameters.Length == 0)
                {
                    return Enumerable.Empty<string>();
                }

                using var wrapped = _syncSqlConnectionFactory.CreateSqlConnection();
                return wrapped.DataTable(sql, tableNameParameters).AsEnumerable().Select(r => r[0].ToString());
            }


            // Names repeated across the three sources are collapsed case-insensitively.
            return projectDimensionNames
                .Concat(topLevelDimensionNames)
                .Concat(GetColumnNames())
                .Distinct(StringComparer.OrdinalIgnoreCase); // SQL is probably case insensitive
        }
    }
}
