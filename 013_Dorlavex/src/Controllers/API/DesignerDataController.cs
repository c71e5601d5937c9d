/*
 * Serves the designer screens under api/Designer. It lists sync sources and their items, the
 * supported date formats and period types, and sample rows for an item. It also tests transform
 * expressions and pages through change logs. Some actions read the sync, master and appContext
 * members rather than the injected services. The sources-and-items action builds the shared
 * sources a user may pick, then puts the user's own source first. For items that look like budget
 * data, a helper checks whether the item's stored columns include month-format date columns that
 * could be unpivoted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Controllers.Exceptions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Extensions;
using Dorlavex.SharedModels;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.ResultModels;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Sync.Server.MappingExtensions;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging;
using BadRequestException = Shared.Exceptions.BadRequestException;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/Designer")]
    public class DesignerDataController : LegacyBaseSyncApiController
    {
        /// <summary>
        /// Each dependency is stored once in a get-only property, so none of them can be replaced
        /// after construction.
        /// </summary>
        public DesignerDataController(
            ISystemSettingRepository systemSettingsRepository,
            ISyncEntities syncEntities,
            IAuthorisationRequestor authorisationRequestor,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            ISourceAuthoriserContext sourceAuthoriserContext,
            IDesignService designService)
        {
            SystemSettingsRepository = systemSettingsRepository;
            SyncEntities = syncEntities;
            AuthorisationRequestor = authorisationRequestor;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            SourceAuthoriserContext = sourceAuthoriserContext;
            DesignService = designService;
        }

        private ISystemSettingRepository SystemSettingsRepository { get; }

        private ISyncEntities SyncEntities { get; }

        private IAuthorisationRequestor AuthorisationRequestor { get; }

        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }

        private ISourceAuthoriserContext SourceAuthoriserContext { get; }

        private IDesignService DesignService { get; }

        [Route("DataSources")]
        public IHttpActionResult GetAllDataSources()
        {
            // Only a null Sources gives 404; an empty collection returns 200 with an empty list.
            var sources = sync.Sources;
            if (sources == null)
            {
                return NotFound();
            }

            // Each source is projected to four fields, so the rest of the entity is never
            // serialised.
            return
                Ok(
                    sources.Select(p => new
                    {
                        p.ID,
                        p.Name,
                        p.LastUpdated,
                        p.Status
                    }).ToList());
        }

        [System.Obsolete("Use ~/api/users/{userID}/sources endpoint instead.")]
        [Route("DataSourcesAndItems")] 
        public List<SourceModel> GetAllDataSourcesAndItems()
        {
            var currentUser = master.User;
            var sourceList = new List<SourceModel>();

            // Without the Administration_Sync right, the shared list stays empty and the response
            // holds at most the user's own source.
            if (AuthorisationRequestor.IsAuthorised("Administration_Sync"))
            {
                var sourcesQuery = SyncEntities.EFSources.AsQueryable();

                // Privileged users see every source except their own. In the other branch, &&
                // binds tighter than ||, so a source with no owners always passes, while an owned
                // source passes only when the user is an owner and it is not their User_ source.
                if (AuthorisationRequestor.IsPrivilegedUser())
                {
                    // don't show the current user's source as the 'pick somebody elses source' might not
                    // be anyone you know :)
                    sourcesQuery =
                        sourcesQuery.Where(s => s.Name != ("User_" + currentUser.ID));
                }
                else
                {
                    // Don't show the current user's source as we want to defer to the 'Your source' option
                    sourcesQuery =
                        sourcesQuery.Where(s =>
                            !s.SourceOwners.Any() ||
                            s.SourceOwners.Select(so => so.OwnerID).Contains(currentUser.ID) &&
                            s.Name != ("User_" + currentUser.ID));
                }

                // The query runs when the foreach enumerates it, so sources arrive ordered by
                // name.
                sourcesQuery = sourcesQuery.OrderBy(s => s.Name);

                foreach (var source in sourcesQuery)
                {
                    var sourceModel = new SourceModel
                    {
                        SourceID = source.ID,
                        SourceName = source.Name,
                        SourceTitle = source.Name,
                        Items = new List<ItemModel>()
                    };

                    // Items of shared sources are sorted by name; the user source loop below keeps
                    // the store's order.
                    foreach (var item in source.Items.OrderBy(item => item.Name))
                    {
                        // TableName is the quoted object name. Origin is null when the item model
                        // has no origin value.
                        var itemModel = new ItemModel
                        {
                            ID = item.ID,
                            Name = item.Name,
                            TableName = item.ObjectName.QuoteIdentifier(),
                            LooksLikeBudgetData = item.LooksLikeBudgetData,
                            Origin = item.ToModel().Origin.HasValue ? (string)item.ToModel().Origin.Value : null
                        };

                        // The month check makes one repository lookup per budget-like item; other
                        // items keep the default false.
                        if (item.LooksLikeBudgetData)
                        {
                            itemModel.LooksLikeMonthlyBudgetData = ItemLooksLikeMonthlyBudgetData(item.ID);
                        }

                        // Filter out split items.
                        if (!SplitViewUtilities.IsSplitItem(itemModel.Name))
                        {
                            // Split items are dropped here only; the user source loop adds every
                            // item.
                            sourceModel.Items.Add(itemModel);
                        }
                    }

                    // A source is added even when all its items were filtered out, leaving Items
                    // empty.
                    sourceList.Add(sourceModel);
                }
            }

            // This lookup runs whether or not the user has Administration_Sync. It finds the
            // source by name, e.g. user 42 gives "User_42". Privileged users need no ownership;
            // everyone else must be listed as an owner.
            var userSource =
                AuthorisationRequestor.IsPrivilegedUser()
                    ? SyncEntities.EFSources.FirstOrDefault(
                        s => s.Name == ("User_" + currentUser.ID))
                    : SyncEntities.EFSources.FirstOrDefault(
                        s =>
                            s.SourceOwners.Select(so => so.OwnerID).Contains(currentUser.ID) &&
                            s.Name == ("User_" + currentUser.ID));

            if (userSource != null)
            {
                // The title shows the user's display name instead of the source name, and
                // IsUserSource marks the entry.
                var userSourceModel = new SourceModel
                {
                    SourceID = userSource.ID,
                    SourceName = userSource.Name,
                    SourceTitle = currentUser.DisplayName,
                    IsUserSource = true,
                    Items = new List<ItemModel>()
                };

                foreach (var item in userSource.Items)
                {
                    var itemModel = new ItemModel
                    {
                        ID = item.ID,
                        Name = item.Name,
                        TableName = item.ObjectName.QuoteIdentifier(),
                        LooksLikeBudgetData = item.LooksLikeBudgetData,
                        Origin = item.ToModel().Origin.HasValue ? (string)item.ToModel().Origin.Value : null
                    };

                    if (item.LooksLikeBudgetData)
                    {
                        itemModel.LooksLikeMonthlyBudgetData = ItemLooksLikeMonthlyBudgetData(item.ID);
                    }

                    userSourceModel.Items.Add(itemModel);
                }

                // Inserting at index 0 puts the user's own source ahead of the name-sorted shared
                // ones.
                sourceList.Insert(0, userSourceModel);
            }

            return sourceList;
        }

        [Route("DateFormats")]
        public IHttpActionResult GetAllDateFormats()
        {
            // Formats are returned ordered by their Value.
            return Ok(Project.SupportedDateTimeFormats.OrderBy(x => x.Value).ToList());
        }

        [Route("PeriodTypes")]
        public IHttpActionResult GetPeriodTypes()
        {
            // The three built-in periods use fixed ids -3, -2 and -1. Custom period types are
            // appended after them with their own IDs and no moving or quantity value.
            var periodTypes = new List<Period>
            {
                new Period { id = -3, name = "Year" },
                new Period { id = -2, name = "Month", moving = 12 },
                new Period { id = -1, name = "Day", quantity = 31 }
            };

            // ToList loads the custom period types before ForEach appends them.
            master.CustomPeriodTypes.ToList().ForEach(x => periodTypes.Add(new Period { name = x.Name, id = x.ID }));

            return Ok(periodTypes);
        }

        [HttpGet]
        [Route("SampleData/{id}")]
        public SampleData GetSampleDataById(int id)
        {
            // A default TableRequest is passed to FromDataTable with no paging or sorting set.
            var request = new TableRequest();
            var data = new SampleData();
            // An unknown id returns a SampleData whose Columns and Rows are both null.
            var item = sync.Items.FirstOrDefault(x => x.ID == id);
            if (item != null)
            {
                string tableName = item.TableName; 

                // Any exception while reading the table is swallowed, so the caller gets an empty
                // or partly filled SampleData instead of an error.
                try
                {
                    using (var conn = new SqlConnection(appContext.GetSyncConnectionString()))
                    {
                        var cols = Shared.Utilities.GetPublicColumnNames(conn, tableName);
                        // This selects the top 6 rows of the item's public columns. Any ] in the
                        // table name is doubled inside the brackets, so "a]b" becomes
                        // [sync].[a]]b].
                        var dt = conn.DataTable("select top {0} {1} from [sync].[{2}]".FormatInvariantCulture(6, cols, tableName.Replace("]", "]]")));
                        
                        // The first returned column is treated as the key field.
                        var tableData = new Table(dt, false)
                        {
                            KeyField = dt.Columns[0].ColumnName
                        };

                        var table = TableResult.FromDataTable(dt, request, tableData.KeyField.ToString());
                        // Each row is reduced to its Values dictionary for the response.
                        data.Rows = (from e in table.Rows select e.Values).ToList();
                        data.Columns = table.Columns;
                    }
                       
                }
                catch (Exception)
                { }
            }
            
            return data;
        }

        [LegacyExceptionFilter]
        [HttpPost]
        [Route("TransformedColumnTest")]
        public IHttpActionResult PostTransformColumnExpressionTest([FromBody]TransformColumnTestRequestDto request)
        {
            // A success returns 200 with the response DTO. A failure also returns 200, with an
            // object whose Error property holds the message, so clients must inspect the body.
            return DesignService.TestTransformExpression(request)
                .Match<IHttpActionResult, TransformColumnTestResponseDto>(
                    Ok,
                    error => Ok(new { Error = error }));
        }

        [HttpGet]
        [Route("ChangeLogs/{databaseId}")]
        public List<DesignerChangeLog> GetAllChangeLogs([FromUri]int databaseId, int skip = 0, int take = 0, bool sortDescending = false, string sortColumn = null)
        {
            // The superuser check comes before any change log is read.
            AuthorisationRequestor.AuthoriseSuperuser();
            // Paging and sort values come straight from the query string; skip and take default to
            // 0.
            var pageRequest = new PageRequest(sortColumn, sortDescending, skip, take);
            return appContext.Master.DesignerChangeLogsContext.GetAllChangeLogs(databaseId, pageRequest);
        }

        private bool ItemLooksLikeMonthlyBudgetData(int itemID)
        {
            // An item with no stored database object cannot have month columns, so the answer is
            // false.
            var maybeSyncItemDbObject = SyncItemDatabaseObjectRepository.GetForItem(itemID);
            if (maybeSyncItemDbObject.HasNoValue)
            {
                return false;
            }

            // GetValueOrThrow cannot throw here because the empty case returned above. Each column
            // name goes to DateColumnToRowPivot.Create; null results are skipped, and a format
            // starting with M in any case counts as a month.
            var monthColumnPivots =
                maybeSyncItemDbObject.GetValueOrThrow()
                    .IntrinsicColumns.Select(column => DateColumnToRowPivot.Create(column.Name))
                    .Where(
                        pivot =>
                            pivot != null && pivot.Format.StartsWith("M", StringComparison.OrdinalIgnoreCase));

            // Any month columns we could unpivot?
            return monthColumnPivots.Any();
        }
    }

    /// <summary>
    /// Describes one sync item as returned inside a SourceModel by the sources-and-items action.
    /// </summary>
    public class ItemModel
    {
        public int ID { get; set; }

        public bool LooksLikeBudgetData { get; set; }

        public string Name { get; set; }

        public string TableName { get; set; }

        public bool LooksLikeMonthlyBudgetData { get; set; }

        public string Origin { get; set; }
    }

    /// <summary>
    /// Holds the column definitions and up to six rows, keyed by column, for the sample-data
    /// action.
    /// </summary>
    public class SampleData
    {
        public List<TableResult.Column> Columns { get; set; }

        public List<Dictionary<string, string>> Rows { get; set; }
    }

    /// <summary>
    /// Describes one selectable source and its items. IsUserSource marks the current user's own
    /// source.
    /// </summary>
    public class SourceModel
    {
        public bool IsUserSource { get; set; }

        public List<ItemModel> Items { get; set; }

        public int SourceID { get; set; }

        public string SourceName { get; set; }

        public string SourceTitle { get; set; }
    }
}
