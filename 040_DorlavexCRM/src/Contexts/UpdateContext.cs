/*
 * Runs the CRM data update: it keeps update records and their schedule, and copies mapped sync
 * data into the Contact table. UpdateContacts drives a run. It marks the update In Progress,
 * creates a transition table and merges each mapped sync item into it, using SQL built from
 * property mappings. It then merges that table into Contact inside a transaction scope and records
 * the run as Done, Cancelled or Failed. Per-run settings and five lists of SQL fragments are
 * shared through instance properties; the lists are reset before each mapped item and before the
 * final merge. Scheduling keeps one Scheduled update whose next run comes from its schedule JSON,
 * and guards refuse new work while an update is Queued or In Progress.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Transactions;
using Dorlavex.CRM.Constants;
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Dorlavex.CRM.Helpers;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Models;
using Shared.Transactions;
using Shared.Validation;

namespace Dorlavex.CRM.Contexts
{
    public class UpdateContext : CRMEntityContext<Update, EFUpdate>
    {
        /// <summary>
        /// Column names read from each row of a property-mapping DataTable: the sync item's source
        /// column and the Contact property it feeds.
        /// </summary>
        private const string SyncItemSourceProperty = "SyncItemSourceProperty";
        private const string TargetProperty = "TargetProperty";

        /// <summary>
        /// The connection, connection string and user ID are captured once here, so a run uses the
        /// user of the context it was built from.
        /// </summary>
        public UpdateContext(CRMContext crm)
            : base(crm, () => crm.Entities)
        {
            CRMConnection = crm.SqlConnection;
            CRMConnectionString = crm.ConnectionString;
            UserID = crm.User.ID;
        }

        internal SqlConnection CRMConnection { get; }
        private string CRMConnectionString { get; }
        private CancellationToken CancellationToken { get; set; }
        private string ContactMethodColumn { get; set; }
        /// <summary>
        /// Name, SQL type and length of every Contact column, loaded at the start of UpdateContacts
        /// and used to choose the conversion SQL for each mapped property.
        /// </summary>
        private List<(string columnName, string columnDataType, int? columnDataTypeLength)> ContactTableColumns { get; set; }
        /// <summary>
        /// These properties hold per-run state set by UpdateContacts, so an instance should drive
        /// only one run at a time.
        /// </summary>
        private int CurrentUpdateID { get; set; }
        private List<string> InsertColumns { get; set; }
        private bool OverwriteExistingValues { get; set; }
        /// <summary>
        /// Source column names for the three mappings that need an ID lookup instead of a plain
        /// copy; null when the current item does not map that target.
        /// </summary>
        private string OwnerMappingOwnerIDSourceName { get; set; }
        private string PaymentStatusColumn { get; set; }
        /// <summary>
        /// The five fragment lists are joined by UpdateHelper into one MERGE statement, so an
        /// entry's position must match across InsertColumns and ValuesColumns.
        /// </summary>
        private List<string> SelectColumns { get; set; }
        private List<string> SourceColumns { get; set; }
        private List<string> UpdateColumns { get; set; }
        private int UserID { get; set; }
        private List<string> ValuesColumns { get; set; }

        /// <summary>
        /// Requires an administrator; stamps the modifier, saves, then copies the
        /// database-generated ID back onto the model.
        /// </summary>
        public void Create(Update model)
        {
            CRM.AuthoriseAdministrator();

            var entity = new EFUpdate();
            MapModelToEntity(model, entity);
            UpdateModifiedByAndModifiedOn(entity);
            CRM.Entities.EFUpdates.Add(entity);
            CRM.Entities.SaveChanges();

            model.ID = entity.ID;
        }

        public Update GetByID(int id)
        {
            CRM.AuthoriseAdministrator();
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Picks the update that owns the log entry with the highest ID and returns null when no
        /// log exists.
        /// </summary>
        public Update GetCurrentOrLatestUpdate()
        {
            var latestLogUpdate = CRM.Entities.EFLogUpdates.OrderByDescending(u => u.ID).FirstOrDefault();

            if (latestLogUpdate == null)
                return null;

            var update = new Update();
            MapEntityToModel(latestLogUpdate.Update, update);
            return update;
        }

        public Update GetScheduledUpdate()
        {
            var entity = GetScheduledUpdateEntity();

            if (entity == null)
                return null;

            var model = new Update();
            MapEntityToModel(entity, model);
            return model;
        }

        /// <summary>
        /// Only Scheduled updates get a recalculated NextRun; the save goes through Update, which
        /// needs an administrator.
        /// </summary>
        public void SetNextRunIfScheduled(Update update)
        {
            if (update.Type == "Scheduled")
            {
                var nextRun = CalculateNextRun(update.ScheduleJSON);
                update.NextRun = nextRun;
                Update(update);
            }
        }

        public void Update(Update model)
        {
            CRM.AuthoriseAdministrator();
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            UpdateModifiedByAndModifiedOn(entity);
            CRM.Entities.SaveChanges();
        }

        /// <summary>
        /// Refused while any update is Queued or In Progress; the single Scheduled record is
        /// created on first use.
        /// </summary>
        public void UpdateSchedule(UpdateSchedule schedule)
        {
            CRM.AuthoriseAdministrator();
            CheckCanUpdateSchedule();

            var scheduledUpdateEntity = GetScheduledUpdateEntity();

            if (scheduledUpdateEntity == null)
            {
                scheduledUpdateEntity = new EFUpdate {Status = "Scheduled", Type = "Scheduled"};
                CRM.Entities.EFUpdates.Add(scheduledUpdateEntity);
            }

            // A null schedule stores null JSON, and CalculateNextRun then yields no next run.
            scheduledUpdateEntity.ScheduleJSON = schedule?.ToJson();
            scheduledUpdateEntity.NextRun = CalculateNextRun(scheduledUpdateEntity.ScheduleJSON);
            UpdateModifiedByAndModifiedOn(scheduledUpdateEntity);
            CRM.Entities.SaveChanges();
        }

        private EFUpdate GetScheduledUpdateEntity()
        {
            // SingleOrDefault throws if more than one Scheduled record exists, so UpdateSchedule
            // reuses the existing record and never adds a second one.
            return CRM.Entities.EFUpdates.SingleOrDefault(u => u.Type == "Scheduled");
        }

        private void UpdateModifiedByAndModifiedOn(EFUpdate updateEntity)
        {
            updateEntity.ModifiedByID = CRM.User.ID;
            updateEntity.ModifiedOn = DateTime.UtcNow;
        }

        /// <summary>
        /// True only when a Scheduled record exists and its model has a schedule.
        /// </summary>
        public bool ScheduledUpdateExists
        {
            get
            {
                var scheduledUpdate = GetScheduledUpdate();
                return scheduledUpdate != null && scheduledUpdate.Schedule != null;
            }
        }

        /// <summary>
        /// Returns null for unparseable or missing JSON and for frequencies with no fixed time.
        /// </summary>
        public static DateTime? CalculateNextRun(string scheduleJSON)
        {
            var schedule = Models.UpdateSchedule.FromJson(scheduleJSON);

            if (schedule == null)
                return null;

            // OnSync frequencies have no clock time; those runs start after a sync, as decided by
            // ShouldScheduledUpdateBeRunAfterSyncOfGivenSource.
            if (string.IsNullOrWhiteSpace(schedule.Frequency) || schedule.Frequency == "OnSync" || schedule.Frequency == "OnSync_SpecifiedSources")
            {
                return null;
            }

            var scheduleHelper = new ScheduleHelper(StandardDateTimeProvider.INSTANCE);
            var nextRun = scheduleHelper.CalculateNextRun(schedule);

            return nextRun;
        }

        /// <summary>
        /// Boolean form of the same guard that AssertCanQueueUpdate and CheckCanUpdateSchedule turn
        /// into a NotValidException.
        /// </summary>
        public bool CheckCanStartNewUpdate()
        {
            return !IsAnUpdateQueuedOrRunning();
        }

        public void AssertCanQueueUpdate()
        {
            ThrowNotValidExceptionIfAnUpdateIsQueuedOrRunning("UPDATE_ALREADY_IN_PROGRESS");
        }

        public void CheckCanUpdateSchedule()
        {
            ThrowNotValidExceptionIfAnUpdateIsQueuedOrRunning("CANNOT_EDIT_SCHEDULE_WHILE_UPDATE_IN_PROGRESS");
        }

        /// <summary>
        /// With OnSync, any synced source that feeds a mapped Account item triggers the run; with
        /// OnSync_SpecifiedSources, only sources listed in the schedule do. No schedule gives
        /// false.
        /// </summary>
        public bool ShouldScheduledUpdateBeRunAfterSyncOfGivenSource(string sourceName)
        {
            var schedule = Models.UpdateSchedule.FromJson(GetScheduledUpdateEntity()?.ScheduleJSON);

            if (schedule?.Frequency == "OnSync")
            {
                return CRM.MappedItems.GetMappedItems("Account", true)
                    .Any(i => i.SyncSource == sourceName);
            }

            return schedule?.Frequency == "OnSync_SpecifiedSources"
                   && schedule.SyncSources.Any(s => s == sourceName);
        }

        private bool IsAnUpdateQueuedOrRunning()
        {
            return CRM.Entities.EFUpdates.Any(u => u.Status == "Queued" ||
                                                   u.Status == "In Progress");
        }

        /// <summary>
        /// The message key is wrapped in a Report for entity Update and thrown as
        /// NotValidException.
        /// </summary>
        private void ThrowNotValidExceptionIfAnUpdateIsQueuedOrRunning(string message)
        {
            if (IsAnUpdateQueuedOrRunning())
            {
                var messages = new List<Message> {new Message(message)};
                throw new NotValidException(new Report("Update", "Update", messages));
            }
        }

        /// <summary>
        /// Only a Queued update is changed; any other status is left as it is and nothing is
        /// logged.
        /// </summary>
        public void SetToCancelledIfQueued(int updateID)
        {
            CRM.AuthoriseAdministrator();

            var updateEntity = GetEntityByID(updateID);

            if (updateEntity.Status == "Queued")
            {
                updateEntity.Status = "Cancelled";


                // Recomputing NextRun lets a cancelled scheduled run move on to its next slot.
                if (updateEntity.Type == "Scheduled")
                {
                    updateEntity.NextRun = CalculateNextRun(updateEntity.ScheduleJSON);
                }

                UpdateModifiedByAndModifiedOn(updateEntity);
                CreateLog(updateID, "INFO", "Cancelled", "Update cancelled (not started).");
                CRM.Entities.SaveChanges();
            }
        }

        /// <summary>
        /// Steps run in a fixed order with a cancellation check between them. The
        /// OperationCanceledException these checks throw, like any other error, is caught, and the
        /// token then decides between Cancelled and Failed. The finally block always drops the
        /// transition table and saves the final status.
        /// </summary>
        public void UpdateContacts(int updateID, string syncDatabaseName, bool overwriteExistingValues, CancellationToken cancellationToken)
        {
            CurrentUpdateID = updateID;
            OverwriteExistingValues = overwriteExistingValues;
            CancellationToken = cancellationToken;
            CRM.AuthoriseAdministrator();
            var updateEntity = GetEntityByID(CurrentUpdateID);

            try
            {
                // Saving here makes In Progress visible, which blocks new queues and schedule
                // edits, and removes log entries from earlier runs of this update.
                updateEntity.Status = "In Progress";
                CRM.Entities.EFLogUpdates.RemoveRange(updateEntity.LogUpdates);
                UpdateModifiedByAndModifiedOn(updateEntity);
                CRM.Entities.SaveChanges();
                ThrowIfCancelled();

                CreateLog(CurrentUpdateID, "INFO", "Start", "Update process started.");
                CreateLog(CurrentUpdateID, "INFO", "Update Type", $"Overwrite existing values is set to {OverwriteExistingValues}.");
                ThrowIfCancelled();

                IdentifyAndLogDuplicateValuesInContactTable();
                // Column metadata must be loaded before the transition merge, because
                // ConfigureContactTransitionTableColumns looks up each target's type here.
                ContactTableColumns = UpdateHelper.GetAllContactTableColumns(CRMConnection);
                ThrowIfCancelled();

                UpdateHelper.CreateTransitionTable(this.CRMConnection);
                ThrowIfCancelled();

                MergeDataIntoContactTransitionTable(syncDatabaseName);
                ThrowIfCancelled();

                CreateLog(CurrentUpdateID, "INFO", "Data Transfer", "Transferring processed data to CRM table.");

                // The connection is opened inside the scope, so SqlClient enlists it in the
                // ambient transaction; the Contact merge commits only when Complete is reached,
                // and disposal without Complete rolls it back.
                using (var crmUpdateTransaction = TransactionUtilities.WithDefaultTransactionScope())
                using (var crmConnection = new SqlConnection(CRMConnectionString))
                {
                    crmConnection.Open();

                    ThrowIfCancelled();

                    MergeContactTransitionTableIntoContactTable(crmConnection);
                    ThrowIfCancelled();

                    // Work done earlier on CRMConnection, such as filling the transition table, is
                    // outside this scope.
                    crmUpdateTransaction.Complete();
                }

                CreateLog(CurrentUpdateID, "INFO", "Done", "Update process complete.");
                updateEntity.Status = "Done";
            }
            catch (Exception ex)
            {
                // The token, not the exception type, decides the outcome, so an error thrown after
                // cancellation is requested is still recorded as Cancelled.
                if (cancellationToken.IsCancellationRequested)
                {
                    updateEntity.Status = "Cancelled";
                    CreateLog(CurrentUpdateID, "INFO", "Cancelled", "Update cancelled, rolling back any changes.");
                }
                else
                {
                    updateEntity.Status = "Failed";
                    CreateLog(CurrentUpdateID, "ERROR", "Failed",
                        "Update failed, rolling back any changes. Details:" + Environment.NewLine + "Exception: " + ex.Message +
                        Environment.NewLine + "Inner Exception: " + ex.InnerException?.Message);
                }
            }
            finally
            {
                UpdateHelper.DropTransitionTable(this.CRMConnection);
                UpdateModifiedByAndModifiedOn(updateEntity);
                CRM.Entities.SaveChanges();
            }
        }

        /// <summary>
        /// Builds the SQL that converts a source column to the target column's type. For nvarchar
        /// with length 100 it yields try_convert(nvarchar(100), source.X), where X is the quoted
        /// source name. A length of null, 0 or -1 gives nvarchar(max). Unlisted types use a plain
        /// try_convert.
        /// </summary>
        internal static string ConfigureConvertSqlForDataType(string columnDataType, int? columnDataTypeLength, string syncItemSourceProperty, string targetProperty)
        {
            var quotedColumnName = syncItemSourceProperty.QuoteIdentifier();
            var defaultConvertSql = "try_convert(" + columnDataType + ", source." + quotedColumnName + ")";

            switch (columnDataType)
            {
                case "bit":
                    // this assumes the person ultimately cares about BIT fields more than anything else
                    var defaultBitValue = targetProperty == "IsActive" ? "1" : "0";
                    // Source values are cast to nvarchar(50) and compared with these lists. A
                    // match becomes 'true' or 'false'; anything else, or null, falls back to the
                    // default.
                    var negativeSet = CRMConstants.NegativeSqlBitDataTypeValues.Select(n => "'" + n + "'").Join(",");
                    var positiveSet = CRMConstants.PositiveSqlBitDataTypeValues.Select(p => "'" + p + "'").Join(",");

                    var sql = $@"
					try_convert
					(
						{columnDataType},
						case when cast(source.{quotedColumnName} as nvarchar(50)) in ({positiveSet}) then 'true' else
						case when cast(source.{quotedColumnName} as nvarchar(50)) in ({negativeSet}) then 'false'end end
					)";
                    // With target IsActive, an unrecognised or null source value yields 1; any
                    // other bit target yields 0.
                    return $"isnull({sql}, {defaultBitValue})";

                case "nvarchar":
                case "varchar":
                case "nchar":
                case "char":
                    return columnDataTypeLength.HasValue && columnDataTypeLength.Value > 0 ? $"try_convert({columnDataType}({columnDataTypeLength.Value}), source.{quotedColumnName})" : "try_convert(" + columnDataType + "(max), source." + quotedColumnName + ")";

                default:
                    return defaultConvertSql;
            }
        }

        /// <summary>
        /// Returns the source column mapped to target Number (an exact, case-sensitive match),
        /// which is the key used to match sync rows; null if no mapping targets Number.
        /// </summary>
        private static string GetMergeColumn(DataTable propertyMappings)
        {
            foreach (DataRow propertyMapping in propertyMappings.Rows)
            {
                var targetProperty = propertyMapping.Field<string>(TargetProperty);
                var syncItemSourceProperty = propertyMapping.Field<string>(SyncItemSourceProperty);

                if (targetProperty == "Number")
                {
                    return syncItemSourceProperty;
                }
            }

            return null;
        }

        /// <summary>
        /// Every Contact column except ID is copied one-to-one as source.&lt;name&gt;, so the merge
        /// source must expose each of those columns under the same name.
        /// </summary>
        private void ConfigureContactTableColumns()
        {
            foreach (( string columnName, string columnDataType, int? columnDataTypeLength ) in ContactTableColumns)
            {
                var quotedColumnName = columnName.QuoteIdentifier();

                // The check compares against the quoted, lower-cased name.
                if (quotedColumnName.ToLower() == "[id]")
                {
                    continue; // ignoring the ID column as this is never populated in this way
                }

                UpdateColumns.Add(quotedColumnName + " = source." + quotedColumnName);
                InsertColumns.Add(quotedColumnName ?? "");

                ValuesColumns.Add("source." + quotedColumnName);
            }
        }

        /// <summary>
        /// Fills the fragment lists for one mapped item. Plain targets get a select column, a
        /// source column, an insert column, a converted value and an update rule. ContactMethodID,
        /// OwnerID and PaymentStatusID are only recorded, for the separate lookup updates in
        /// UpdateContactTransitionTable.
        /// </summary>
        private void ConfigureContactTransitionTableColumns(DataTable propertyMappingTable, string type)
        {
            const string mailPrefix = "Mail";
            // Reset so that a mapping from a previous item cannot carry over into this one.
            ContactMethodColumn = null;
            OwnerMappingOwnerIDSourceName = null;
            PaymentStatusColumn = null;

            ConfigureStandardValuesForColumns(type);

            foreach (DataRow propertyMapping in propertyMappingTable.Rows)
            {
                var targetProperty = propertyMapping.Field<string>(TargetProperty);

                // currently there is no CRM field with the name of Location and the mappings on the UI display the field as
                // Office, this can be removed if a field with the name Location is added within the CRM
                if (targetProperty.ToLower() == "location")
                {
                    targetProperty = nameof(EFContact.Office);
                }

                // The type lookup matches the column name exactly, after any Location remap.
                var syncItemSourceProperty = propertyMapping.Field<string>(SyncItemSourceProperty);
                ( _, var columnDataType, var columnDataTypeLength ) = ContactTableColumns.Find(ct => ct.columnName == targetProperty);

                var quotedSyncItemSourceProperty = syncItemSourceProperty.QuoteIdentifier();
                var quotedSyncItemSourcePropertyAlias = $"{mailPrefix}{syncItemSourceProperty}".QuoteIdentifier();
                var quotedTargetProperty = targetProperty.QuoteIdentifier();

                if (targetProperty == "ContactMethodID")
                {
                    ContactMethodColumn = syncItemSourceProperty;
                }
                else if (targetProperty == "OwnerID")
                {
                    OwnerMappingOwnerIDSourceName = syncItemSourceProperty;
                }
                else if (targetProperty == "PaymentStatusID")
                {
                    PaymentStatusColumn = syncItemSourceProperty;
                }
                else
                {
                    // Entries in the select and source lists carry a leading space, so the
                    // Contains checks below must include it too.
                    InsertColumns.Add(" " + quotedTargetProperty);

                    // we cannot just alias the source column name because it could a) be a property that is to be used multiple times, or b) an existing property with contflicting case etc, so we try the name, and if it exists already we try again with a prefix
                    if (SelectColumns.Contains(" " + quotedSyncItemSourceProperty))
                    {
                        // Example: Email mapped to both Email and Email2 adds [Email] the first
                        // time, then [Email] as the alias with the Mail prefix the second time.
                        SelectColumns.Add(" " + quotedSyncItemSourceProperty + " as " + quotedSyncItemSourcePropertyAlias);
                    }
                    else
                    {
                        SelectColumns.Add(" " + quotedSyncItemSourceProperty);
                    }

                    if (SourceColumns.Contains(" " + quotedSyncItemSourceProperty))
                    {
                        SourceColumns.Add(" " + quotedSyncItemSourcePropertyAlias);
                    }
                    else
                    {
                        SourceColumns.Add(" " + quotedSyncItemSourceProperty);
                    }

                    // The convert SQL reads the unaliased source name, even when the select list
                    // uses the alias.
                    var convertSql = ConfigureConvertSqlForDataType(columnDataType, columnDataTypeLength, syncItemSourceProperty, targetProperty);
                    // Without overwrite, a target value is replaced only when it is null. A
                    // Contact with Office 'Leeds' keeps it; one with null Office takes the
                    // converted source value.
                    if (!OverwriteExistingValues)
                    {
                        UpdateColumns.Add($@"
						{quotedTargetProperty} = case when target.{quotedTargetProperty} is null
													  then {convertSql}
													  else target.{quotedTargetProperty} end");
                    }
                    else
                    {
                        UpdateColumns.Add(quotedTargetProperty + " = " + convertSql);
                    }

                    ValuesColumns.Add(convertSql ?? "");
                }
            }
        }

        /// <summary>
        /// Adds the columns every item carries: the mapped item's Type and the running user as
        /// creator and modifier, with UTC timestamps from the server.
        /// </summary>
        private void ConfigureStandardValuesForColumns(string type)
        {
            UpdateColumns.Add(@"[Type] = source.[Type],
							[ModifiedByID] = source.[UserID],
							[ModifiedOn] = getutcdate()");

            // Doubling single quotes keeps the Type literal valid SQL; O'Brien becomes 'O''Brien'.
            // UserID is an int and is inlined as it is.
            var escapedType = type?.Replace("'", "''");
            SelectColumns.Add($"'{escapedType}' as [Type], {UserID} as [UserID]");
            SourceColumns.Add("[Type], [UserID]");

            InsertColumns.Add("[Type], [CreatedByID], [CreatedOn], [ModifiedByID], [ModifiedOn]");
            ValuesColumns.Add("source.[Type], source.[UserID], getutcdate(), source.[UserID], getutcdate()");
        }

        /// <summary>
        /// Each log line is stamped with the current UTC time; the boolean passed to Create is
        /// forwarded as it is.
        /// </summary>
        private void CreateLog(int updateID, string type, string title, string detail)
        {
            var log = new LogUpdate { Detail = detail, Moment = DateTime.UtcNow, Title = title, Type = type, UpdateID = updateID };
            CRM.LogUpdates.Create(log, true);
        }

        /// <summary>
        /// Warns about Contacts sharing a Number, since every duplicate matched by sync data is
        /// updated.
        /// </summary>
        private void IdentifyAndLogDuplicateValuesInContactTable()
        {
            var duplicates = UpdateHelper.IdentifyDuplicateValuesInContactTable(CRMConnection);

            if (duplicates.Any())
            {
                CreateLog(CurrentUpdateID, "WARNING", "Duplicate Values", "Duplicate rows were found in the existing Contact table data for 'Number'. Duplicate values are:" + Environment.NewLine + string.Join(", ", duplicates) + Environment.NewLine + "If matched by mapped sync data, all of these duplicate records will be updated.");
            }
        }

        private void IdentifyAndLogDuplicateValuesInDataSource(string syncTableName, string syncSource, string syncItem, string mergeColumn)
        {
            var duplicates = UpdateHelper.IdentifyDuplicateValuesInDataSource(CRMConnection, syncTableName, mergeColumn);

            if (duplicates.Any())
            {
                CreateLog(CurrentUpdateID, "WARNING", "Duplicate Values", "Duplicate rows were found for Source: " + syncSource + ", Item: " + syncItem + ", Column: '" + mergeColumn + "'. Duplicate values are:" + Environment.NewLine + string.Join(", ", duplicates) + Environment.NewLine + "Any duplicates after the first occurrence will be skipped.");
            }
        }

        /// <summary>
        /// Must run before each configuration pass, because the Configure methods only append.
        /// </summary>
        private void InitialiseLists()
        {
            InsertColumns = new List<string>();
            UpdateColumns = new List<string>();
            SelectColumns = new List<string>();
            ValuesColumns = new List<string>();
            SourceColumns = new List<string>();
        }

        private void MergeContactTransitionTableIntoContactTable(SqlConnection crmConnection)
        {
            InitialiseLists();
            ConfigureContactTableColumns();
            // The lists are rebuilt from Contact columns alone, so any item-specific fragments
            // left from the last mapped item are discarded.
            UpdateHelper.MergeContractTransitionTableIntoContactTable(crmConnection, UpdateColumns, InsertColumns, ValuesColumns);
        }

        /// <summary>
        /// Each mapped item is merged into the transition table in turn, with its own mappings,
        /// merge column and sync table.
        /// </summary>
        private void MergeDataIntoContactTransitionTable(string syncDatabaseName)
        {
            var mappedItems = UpdateHelper.GetMappedItems(CRMConnection);

            var quotedSyncDatabaseName = syncDatabaseName.QuoteIdentifier();

            // With no mapped items the run still ends as Done, after an empty transition table is
            // merged.
            if (mappedItems == null || mappedItems.Rows.Count == 0)
            {
                CreateLog(CurrentUpdateID, "INFO", "Data Transfer", "No mapped items to process.");
                return;
            }

            foreach (DataRow mappedItem in mappedItems.Rows)
            {
                InitialiseLists();

                var mappedItemID = mappedItem.Field<int>("ID");
                var syncItem = mappedItem.Field<string>("SyncItem");
                var syncSource = mappedItem.Field<string>("SyncSource");
                // Source Sales with item Leads reads from <database>.[sync].[Sales_Leads], with
                // the quoted name as QuoteIdentifier returns it.
                var mappedItemSyncDbTableName = $"{syncSource}_{syncItem}".QuoteIdentifier();
                var mappedItemType = mappedItem.Field<string>("Type");

                var syncTableName = $"{quotedSyncDatabaseName}.[sync].{mappedItemSyncDbTableName}";
                ThrowIfCancelled();

                CreateLog(CurrentUpdateID, "INFO", "Item Processing", "Data processing started for Source: " + syncSource + ", Item: " + syncItem + ".");
                var propertyMapping = UpdateHelper.GetPropertyMappingsForMappedItemID(CRMConnection, mappedItemID);
                // The merge column can be null when no mapping targets Number.
                var mergeColumn = GetMergeColumn(propertyMapping);

                ConfigureContactTransitionTableColumns(propertyMapping, mappedItemType);
                ThrowIfCancelled();

                IdentifyAndLogDuplicateValuesInDataSource(syncTableName, syncSource, syncItem, mergeColumn);
                ThrowIfCancelled();

                UpdateContactTransitionTable(mergeColumn, syncTableName);
                CreateLog(CurrentUpdateID, "INFO", "Item Processed", "Data processing finished for Source: " + syncSource + ", Item: " + syncItem + ".");
            }

            CreateLog(CurrentUpdateID, "INFO", "Data Transfer", "All mapped data items processed.");
        }

        /// <summary>
        /// Throws OperationCanceledException through the token stored at the start of
        /// UpdateContacts.
        /// </summary>
        private void ThrowIfCancelled()

        {
            CancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// The main merge runs first, then up to three lookup updates, each run only when its
        /// target is mapped. All of them use the same merge column and overwrite flag, so the
        /// lookup columns follow the same matching and overwrite rule as plain columns.
        /// </summary>
        private void UpdateContactTransitionTable(string mergeColumn, string syncTableName)
        {
            UpdateHelper.MergeDataIntoContactTransitionTable(CRMConnection, SelectColumns, syncTableName, SourceColumns, mergeColumn, UpdateColumns, InsertColumns, ValuesColumns);

            if (ContactMethodColumn != null)
            {
                UpdateHelper.UpdateContactTransitionTableContactMethodID(CRMConnection, syncTableName, mergeColumn, ContactMethodColumn, OverwriteExistingValues);
            }

            if (OwnerMappingOwnerIDSourceName != null)
            {
                UpdateHelper.UpdateContactTransitionTableOwnerID(CRMConnection, syncTableName, mergeColumn, OwnerMappingOwnerIDSourceName, OverwriteExistingValues);
            }

            if (PaymentStatusColumn != null)
            {
                UpdateHelper.UpdateContactTransitionTablePaymentStatusID(CRMConnection, syncTableName, mergeColumn, PaymentStatusColumn, OverwriteExistingValues);
            }
        }
    }
}
