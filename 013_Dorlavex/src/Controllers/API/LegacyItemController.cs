/*
 * Legacy sync API for deleting a source's items and reading an item's data. DeleteMultiple checks
 * Sync rights, then source ownership or admin rights, then that no solution links the source. For
 * each id it removes the master item record and drops the item's table or view, all inside one
 * sync transaction. GetData and PostItemDataQuery differ only in where the transformed columns
 * come from, and both call QueryItemData. That method authorises, validates paging, screens
 * derived column expressions and runs SyncItemData over a query-user connection.
 */
using Dorlavex.Constants;
using Dorlavex.Master.Models.Project;
using Dorlavex.Models;
using Dorlavex.Models.Sync;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Sync.Server.ItemData;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.ModelBinding;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/legacy")]
    public class LegacyItemController : LegacyBaseSyncApiController
    {
        [HttpDelete]
        [LegacyExceptionFilter]
        [Route("sources/{sourceID}/items")]
        public void DeleteMultiple(
            [FromUri] IEnumerable<int> ids,
            int sourceID)
        {
            Authorise("Sync");

            var source = sync.Sources.SingleOrDefault(s => s.ID == sourceID);

            if (source == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.BadRequest, Language.ErrorSourceNotFound);
            }

            // Only Sync administrators or one of the source's owners may delete its items.
            if (!master.User.CanAdminister("Sync")
                && !source.SourceOwners.Select(so => so.OwnerID).Contains(master.User.ID))
            {
                ThrowExceptionWithMessage(
                    HttpStatusCode.Unauthorized,
                    Language.YouAreNotAuthorised);
            }

            // If source is linked to any solutions they are part of
            if (source.GetLinkedSolutions(master).Count() > 0)
            {
                ThrowExceptionWithMessage(
                    HttpStatusCode.Forbidden,
                    Language.SourceIsPartOfASolution);
            }

            // begin transaction to avoid half-deleted source with half existing items table
            using (var transaction = sync.Database.BeginTransaction())
            {
                // Ids are handled in order, and Commit is reached only after every id passes its
                // checks and SaveChanges succeeds; disposing the transaction uncommitted rolls
                // back its sync database changes.
                foreach (var itemID in ids)
                {
                    // single item delete
                    var item = sync.Items.SingleOrDefault(i => i.ID == itemID);

                    if (item == null)
                    {
                        ThrowExceptionWithMessage(HttpStatusCode.NotFound, Language.ErrorItemNotFound);
                    }

                    // Rejects ids from another source, because ownership was checked only for the
                    // source in the route.
                    if (item.SourceID != source.ID)
                    {
                        ThrowExceptionWithMessage(
                            HttpStatusCode.BadRequest,
                            $"Invalid Operation - Item {item.ID} Does Not Belong To Source {source.ID}");
                    }

                    try
                    {
                        DeleteItem(item);
                    }
                    catch (Exception e)
                    {
                        // The underlying exception is logged to master, and the caller receives
                        // only a generic message.
                        master.LogException(master.User.Username, "Exception", e);
                        ThrowExceptionWithMessage(HttpStatusCode.InternalServerError, Language.ErrorDeletingItem);
                    }
                }

                sync.SaveChanges();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Transformed columns are bound by the model binder. With the defaults it returns the
        /// first 100 rows, including the type and sum rows.
        /// </summary>
        [PascalCasing]
        [Route("sources/{sourceID}/items/{id}/data")]
        [LegacyExceptionFilter]
        public IHttpActionResult GetData(
            int sourceID,
            int id,
            [ModelBinder] List<TransformedColumn> transformedColumns,
            bool asBudgetItem = false,
            bool includeTypeRow = true,
            bool includeSumRow = true,
            bool includeColumnMappings = false,
            int skip = 0,
            int take = 100,
            int truncateLength = 0,
            BudgetSplitType budgetSplitType = BudgetSplitType.None,
            int? workingDayCalendarID = null)
        {
            return QueryItemData(sourceID, id, transformedColumns, asBudgetItem, includeTypeRow, includeSumRow, includeColumnMappings, skip, take, truncateLength, budgetSplitType, workingDayCalendarID);
        }

        /// <summary>
        /// Same query as GetData, except the transformed columns are read from the request body.
        /// </summary>
        [PascalCasing]
        [Route("sources/{sourceID}/items/{id}/data")]
        [LegacyExceptionFilter]
        public IHttpActionResult PostItemDataQuery(
            int sourceID,
            int id,
            [FromBody] List<TransformedColumn> transformedColumns,
            bool asBudgetItem = false,
            bool includeTypeRow = true,
            bool includeSumRow = true,
            bool includeColumnMappings = false,
            int skip = 0,
            int take = 100,
            int truncateLength = 0,
            BudgetSplitType budgetSplitType = BudgetSplitType.None,
            int? workingDayCalendarID = null)
        {
            return QueryItemData(sourceID, id, transformedColumns, asBudgetItem, includeTypeRow, includeSumRow, includeColumnMappings, skip, take, truncateLength, budgetSplitType, workingDayCalendarID);
        }

        /// <summary>
        /// Removes the master item record first, then drops the item's sync table or view if one
        /// with that name exists.
        /// </summary>
        private void DeleteItem(Item item)
        {
            var tableName = item.TableName;
            var objectType = item.IsView ? "view" : "table";
            var escapedTableName = item.EscapedTableName;

            appContext.Master.Items.Delete(item.ID);

            // Only the name in the existence check is a parameter, because SQL identifiers cannot
            // be passed as parameters. The object type comes from IsView and the drop uses the
            // escaped name. Example: a view item produces select from sys.views followed by drop
            // view [sync].<escaped name>.
            sync.Database.ExecuteSqlCommand(
                $"if exists (select * from sys.{objectType}s where name = @name) drop {objectType} [sync]." +
                $"{escapedTableName}",
                new SqlParameter("@name", tableName));
        }

        private IHttpActionResult QueryItemData(int sourceID, int id, List<TransformedColumn> transformedColumns, bool asBudgetItem, bool includeTypeRow, bool includeSumRow, bool includeColumnMappingsIfEditable, int skip, int take, int truncateLength, BudgetSplitType budgetSplitType, int? workingDayCalendarID)
        {
            // Source-level read authorisation runs before the general Sync check and before paging
            // is validated.
            appContext.Master.SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseReadData(sourceID);

            Authorise("Sync");

            // A negative skip or take returns 400, while a take of zero is allowed.
            if (skip < 0 || take < 0)
            {
                return BadRequest();
            }

            var source = sync.Sources.SingleOrDefault(s => s.ID == sourceID);

            if (source == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.BadRequest, Language.ErrorSourceNotFound);
            }

            // The item is looked up only within this source's items, so an id that belongs to
            // another source reads as not found.
            var item = source.Items.SingleOrDefault(i => i.ID == id);


            if (item == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, Language.ErrorItemNotFound);
            }

            // A missing column list becomes empty so the projection below still works.
            if (transformedColumns == null)
            {
                transformedColumns = new List<TransformedColumn>();
            }

            // Variables needed for filter values, i.e @my_var1 @my_var2 @my_invalid_var
            var derivedColumns = transformedColumns.Select(tc =>
                    new DerivedColumn(
                        tc.title,
                        appContext.Master.Items.GetPlaceholderReplacedTransformColumnExpression(tc.expression)))
                .Select(dc =>
                {
                    // We try to convert here to catch invalid variable injection.
                    // Occurs when using invalid variables/placeholders in the above line.
                    // We want to catch this early to avoid any SQL injection.
                    if (Master.Databases.Design.TransformedColumnMap.AttemptToCreateSQLExpression(dc.Expression).IsSuccess == false)
                    {
                        // Arbitrary override so that injection should fail during item query.
                        return new DerivedColumn(dc.Title, "'ERROR'");
                    }
                    // derivedColumns is a deferred query, so placeholder replacement and the
                    // conversion check run only when SyncItemData enumerates it, and again on each
                    // enumeration.
                    return dc;
                });
            // Column mappings are included only when all three hold: they were requested, the
            // caller is a super user, and the item's mappings can be updated.
            bool canAccessColumnMappings = includeColumnMappingsIfEditable
                && appContext.Master.AuthorisationRequestor.IsSuperUser()
                && appContext.Master.Items.CanUpdateColumnMappings(id, sourceID);
            // The item query runs on a query-user connection to the sync database, which is
            // disposed once Values returns.
            using (var conn = new SqlConnection(appContext.Master.GetQueryUserConnectionString(Master.Connections.ConnectionDb.Sync)))
            {
                var itemDataSql = new SyncItemData(appContext, conn, item, asBudgetItem, budgetSplitType, workingDayCalendarID, skip, take, derivedColumns);
                var result = itemDataSql.Values(includeTypeRow, includeSumRow, canAccessColumnMappings, truncateLength);
                return Ok(result);
            }
        }
    }
}
