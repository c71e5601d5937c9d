/*
 * Manages rebate projects, stored as RBTSetup rows, limited to the databases the current user can
 * reach. Create and Update run the same pipeline: a database access check, a modified-by stamp,
 * validation (including a name unique across all setups), then MapModelToEntity, which turns
 * variable names into RBTMapping rows through GetOrCreateMapping. Delete clears everything that
 * hangs off a project in a fixed child-before-parent order. UpdateDesignFromSourceChanges compares
 * a database's history entries and carries renamed source items into mappings and into the
 * per-project transaction detail tables. All work goes through the shared Rebates context and its
 * Entities set.
 */
using NLog;
using Dorlavex.Master.Contexts;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Handlers;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Rebates.Contexts
{
    public class ProjectContext : EntityContext<Models.Project, RBTSetup>, IRebatesProjectContext
    {
        public ProjectContext(RebatesContext rebates) : base(rebates)
        {
        }

        /// <summary>
        /// Model.ID is read back only after SaveChanges, so callers such as Clone can look up the
        /// new row by it.
        /// </summary>
        public void Create(Models.Project model)
        {
            // The access check uses the model's DatabaseId; a null database passes, because
            // CheckUserDatabaseAccess only throws for a non-null ID outside the user's list.
            CheckUserDatabaseAccess(model.DatabaseId);
            // The stamp is set on the model, which is the source that MapModelToEntity reads from.
            // If Validate then throws, the model has still been changed.
            SetModifiedDateAndUser(model);
            Validate(model);
            var newSetupEntity = new RBTSetup();
            MapModelToEntity(model, newSetupEntity);
            Rebates.Entities.RBTSetups.Add(newSetupEntity);
            Rebates.Entities.SaveChanges(true);
            model.ID = newSetupEntity.ID;
        }

        /// <summary>
        /// Removes a project in this order: each master header and its children (saved once per
        /// header), then calculations with their transactions and logs, then the per-project detail
        /// tables, then groups, and finally the setup itself.
        /// </summary>
        public void Delete(int projectID)
        {
            var projectEntity = Rebates.Entities.RBTSetups.Find(projectID);
            var masterHeaderEntities = Rebates.Entities.RBTMasterHeaders.Where(mh => mh.SetupID == projectID);
            // Count() runs a query; when it is zero, the header loop is skipped entirely.
            if (masterHeaderEntities != null && masterHeaderEntities.Count() != 0)
            {
                // ToList materialises the headers first, so removals inside the loop do not change
                // the query being enumerated.
                foreach (var masterHeader in masterHeaderEntities.ToList())
                {
                    var masterHeaderId = masterHeader.ID;
                    var headerEntity = Rebates.Rebate.GetEntityByID(masterHeaderId);
                    // The audit entry is written while the header and its children are still
                    // loaded, before anything is removed.
                    Rebates.Entities.AddAuditLogForRebate(headerEntity, true);
                    Rebates.Bracket.DeleteAllForRebate(masterHeaderId, false);
                    // SingleOrDefault yields null when there is no detail and throws when a header
                    // has more than one. The bracket header is removed here, before the details
                    // that reference it are removed below.
                    var bracketHeaderEntity = headerEntity.RBTMasterDetails.SingleOrDefault()?.RBTBracketHeader;
                    if (bracketHeaderEntity != null) {
                        Rebates.Entities.RBTBracketHeaders.Remove(bracketHeaderEntity);
					}
                    foreach (var attachment in headerEntity.RBTMasterAttachments.ToList())
                    {
                        Rebates.Entities.RBTMasterAttachments.Remove(attachment);
                    }
                    foreach (var exclude in headerEntity.RBTMasterRestrictExcludes.ToList())
                    {
                        Rebates.Entities.RBTMasterRestrictExcludes.Remove(exclude);
                    }
                    foreach (var include in headerEntity.RBTMasterRestrictIncludes.ToList())
                    {
                        Rebates.Entities.RBTMasterRestrictIncludes.Remove(include);
                    }
                    foreach (var detail in headerEntity.RBTMasterDetails.ToList())
                    {
                        Rebates.Entities.RBTMasterDetails.Remove(detail);
                    }
                    foreach (var log in headerEntity.RBTCalculationLogs.ToList())
                    {
                        Rebates.Entities.RBTCalculationLogs.Remove(log);
                    }
                    // Clearing the collection only drops the links to groups; the group rows
                    // themselves are deleted later through Group.Delete.
                    headerEntity.RBTGroups.Clear();
                    Rebates.Entities.RBTMasterHeaders.Remove(headerEntity);
                    // Each header is committed on its own, passing false rather than the true used
                    // for the final save.
                    Rebates.Entities.SaveChanges(false);
                }
            }
            var calculationEntities = Rebates.Entities.RBTCalculations.Where(c => c.SetupID == projectID);
            if (calculationEntities != null && calculationEntities.Count() != 0)
            {
                foreach (var calculationEntity in calculationEntities.ToList())
                {
                    // These raw SQL deletes run immediately, outside change tracking. The
                    // calculation row itself is only marked for removal and goes with the final
                    // SaveChanges.
                    Rebates.Entities.Database.ExecuteSqlCommand(
                        "DELETE [RBTUnpostedTransactions] WHERE [CalculationID] = @calculationId;",
                        new SqlParameter("@calculationId", calculationEntity.ID));
                    Rebates.Entities.Database.ExecuteSqlCommand(
                        "DELETE [RBTPostedTransactions] WHERE [CalculationID] = @calculationId;",
                        new SqlParameter("@calculationId", calculationEntity.ID));
                    Rebates.Entities.Database.ExecuteSqlCommand(
                        "DELETE [RBTCalculationLog] WHERE [CalculationID] = @calculationId;",
                        new SqlParameter("@calculationId", calculationEntity.ID));
                    Rebates.Entities.RBTCalculations.Remove(calculationEntity);
                }
            }
            Rebates.TransactionHelper.DropTransactionDetailsTablesForProject(projectID);
            var groupEntities = Rebates.Entities.RBTGroups.Where(g => g.SetupID == projectID);
            if (groupEntities != null && groupEntities.Count() != 0)
            {
                foreach (var groupEntity in groupEntities.ToList())
                {
                    Rebates.Group.Delete(groupEntity.ID);
                }
            }
            // projectEntity was loaded by Find at the start; removing it last keeps child rows
            // from being left pointing at a missing setup.
            Rebates.Entities.RBTSetups.Remove(projectEntity);
            Rebates.Entities.SaveChanges(true);
        }

        public IEnumerable<RBTSetup> GetAllForSourceDatabase(int databaseId)
        {
            // Returns a deferred query; it is not run until the caller enumerates it.
            return Rebates.Entities.RBTSetups.Where(s => s.DatabaseId == databaseId);
        }

        public IEnumerable<Models.Project> GetAllForUser(int userID)
        {
            var userDatabaseIds = GetUserDatabaseIds(userID);
            // Keeps only setups whose database is among the IDs returned for this user.
            var projectEntites = Rebates.Entities.RBTSetups.Where(s => userDatabaseIds.Contains(s.DatabaseId.Value));
            // ToList runs the query now, so the returned models do not depend on the context
            // later.
            return CreateModelsFromEntities(projectEntites).ToList();
        }

        public IEnumerable<Models.Project> GetAllScheduledForDatabase(int databaseId)
        {
            // Selection of scheduled projects is left to the GetScheduledProjects handler; this
            // method only converts its results to models.
            var projects = Rebates.GetScheduledProjects.Handle(new GetScheduledProjectsQuery { DatabaseId = databaseId });
            return CreateModelsFromEntities(projects);
        }

        public Models.Project GetByCalculationID(int calculationID)
        {
            var calculation = Rebates.Calculation.GetEntityByID(calculationID);
            // A calculation's SetupID is the owning project's ID.
            var projectId = calculation.SetupID;
            var setupEntity = GetEntityByID(projectId);
            return CreateModelFromEntity(setupEntity);
        }

        public Models.Project GetByID(int setupID)
        {
            var setupEntity = GetEntityByID(setupID);
            return CreateModelFromEntity(setupEntity);
        }

        public PageResponse<Models.Project> GetFilteredAndSorted(
            int userID,
            ActiveView view,
            string search,
            PageRequest request)
        {
            var userDatabaseIds = GetUserDatabaseIds(userID);
            var query = Rebates.Entities.RBTSetups.Where(s => userDatabaseIds.Contains(s.DatabaseId.Value));
            // Views other than Active and Inactive add no filter, so both states are returned.
            switch (view)
            {
                case ActiveView.Active:
                    query = query.Where(e => e.IsActive);
                    break;
                case ActiveView.Inactive:
                    query = query.Where(e => !e.IsActive);
                    break;
            }
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Both sides are lowercased, so the search is case-insensitive; for example, "spr"
                // matches a name "Spring Deals" or a description containing "SPR".
                query = query.Where(e => e.Name.ToLower().Contains(search.ToLower())
                    || e.Description.ToLower().Contains(search.ToLower()));
            }
            // Query applies the request's paging and sorting and returns the total record count
            // through totalRecords.
            query = Query(out int totalRecords, query, request);
            // AddRuleCountsToProject runs once per model on the page, each time doing its own
            // Find.
            var response = new PageResponse<Models.Project>(
                CreateModelsFromEntities(query).Select(AddRuleCountsToProject),
                totalRecords);
            return response;
        }

        public bool GetProjectExistsForSourceDatabase(int databaseId)
        {
            return Rebates.Entities.RBTSetups.Any(s => s.DatabaseId == databaseId);
        }

        public bool ProjectHasPostedTransactions(int id)
        {
            // Collects the project's master header IDs, loads every posted transaction's MasterID
            // into memory, and checks the two for overlap. For example, headers {4, 7} and posted
            // {7, 9} give true.
            var masterIds = Rebates.Entities.RBTSetups.Find(id).RBTMasterHeaders.Select(mh => mh.ID).ToList();
            var ids = Rebates.Entities.RBTPostedTransactions.Select(pt => pt.MasterID).ToList();
            return masterIds.Intersect(ids).Any();
        }

        public void Update(Models.Project model, bool logChanges = true, bool setModified = true)
        {
            // Access is checked against the stored DatabaseId, not the incoming model's.
            var existingSetupEntity = GetEntityByID(model.ID);
            CheckUserDatabaseAccess(existingSetupEntity.DatabaseId);
            if (setModified)
            {
                SetModifiedDateAndUser(model);
            }
            Validate(model);
            // Only a change from enabled to disabled triggers deactivation. For example, stored
            // Payable true with model PayableEnabled false turns off the active payable rebates;
            // enabling a type does nothing here.
            if ((existingSetupEntity.Payable && !model.PayableEnabled)
                || (existingSetupEntity.Receivable && !model.ReceivableEnabled))
            {
                ToggleOffRebatesBasedOnInactiveTypes(model);
            }
            // Overwriting the model's DatabaseId with the stored one keeps a project on its
            // database, and mappings are then resolved against that database.
            model.DatabaseId = existingSetupEntity.DatabaseId;

            MapModelToEntity(model, existingSetupEntity);
            Rebates.Entities.SaveChanges(logChanges);
        }

        /// <summary>
        /// Treats a history entry as renamed when a previous and a current entry share Type and
        /// TypeID but differ in Value. For example, previous (DIMENSION, 5, "Region") and current
        /// (DIMENSION, 5, "Area") update the BRANCH mappings named "Region" to "Area". They also
        /// pass "Region", "Area" and "nvarchar" to UpdateTableSchema for every project's detail
        /// tables.
        /// </summary>
        public void UpdateDesignFromSourceChanges(
            IDatabaseHistoriesContext databaseHistoriesContext,
            int databaseID)
        {
            var sourceDatabaseHistories = databaseHistoriesContext.GetAllForDatabase(databaseID);
            var projectEntities = GetAllForSourceDatabase(databaseID);
            var tables = new List<string>();
            // Each project on the database has an unposted and a posted detail table, whose names
            // end in the project ID.
            foreach (var id in projectEntities.Select(p => p.ID).ToList())
            {
                tables.Add($"RBTUnpostedTransactionDetail_{id}");
                tables.Add($"RBTPostedTransactionDetail_{id}");
            }
            var current = sourceDatabaseHistories.Where(ch => ch.DatabaseID == databaseID && ch.IsCurrent == true)
                .Select(ch => new { TypeID = ch.TypeID, Type = ch.Type, Value = ch.Value });
            // Distinct collapses repeated previous entries, so the same rename is not processed
            // twice.
            var previous = sourceDatabaseHistories.Where(dh => dh.DatabaseID == databaseID && dh.IsCurrent == false)
                .Select(dh => new { TypeID = dh.TypeID, Type = dh.Type, Value = dh.Value }).Distinct();
            string newType = null;
            foreach (var tuple in from ph in previous
                                  join ch in current on ph.Type equals ch.Type
                                  where ph.TypeID == ch.TypeID && ph.Value != ch.Value
                                  let NewValue = ch.Value
                                  select new { ch.Type, ch.TypeID, ph.Value, NewValue })
            {
                string mappingType = null;
                // PROPERTY sets only a column type and no mapping type, so only the table schema
                // is changed for it.
                switch (tuple.Type.ToUpper())
                {
                    case "DIMENSION":
                    case "DIMENSIONPROPERTY":
                        mappingType = "BRANCH";
                        newType = "nvarchar";
                        break;
                    case "MEASURE":
                        mappingType = "SCALAR";
                        newType = "float";
                        break;
                    //Categorical Schedule Variable
                    case "PROPERTY":
                        newType = "nvarchar";
                        break;
                    case "STREAM":
                        mappingType = "STREAM";
                        newType = "nvarchar";
                        break;
                }
                if (mappingType != null)
                {
                    // Every mapping in this database with the old name and the matching type is
                    // renamed, not just the first.
                    foreach (var previousMatch in GetMappings(
                                                    databaseID,
                                                    tuple.Value,
                                                    mappingType)
                                                      .Where(previousMatch => previousMatch != null))
                    {
                        Rebates.RebatesHelper.UpdateMapping(previousMatch.ID, tuple.NewValue);
                    }
                }

                // Called for every renamed entry, whether or not any mapping was updated.
                Rebates.RebatesHelper.UpdateTableSchema(tuple.Value, tuple.NewValue, newType, tables);
            }
        }
        /// <summary>
        /// Does nothing unless typeDisabled is true. Rebates that are already inactive are skipped;
        /// each one that is switched off is saved individually through Rebate.Update.
        /// </summary>
        private void SetActiveRebatesToInactiveIfTypeDisabled(IEnumerable<Rebate> rebatesOfType, bool typeDisabled)
        {
            if (typeDisabled)
            {
                foreach (var rebate in rebatesOfType)
                {
                    if (rebate.IsActive)
                    {
                        rebate.IsActive = false;
                        Rebates.Rebate.Update(rebate);
                    }
                }
            }
        }

        private void ToggleOffRebatesBasedOnInactiveTypes(Models.Project model)
        {
            // Only the project's active rebates are fetched; they are then split by type so each
            // type can be handled against its own flag.
            var activeProjectRebateModels = Rebates.Rebate.GetFiltered(model.ID,
                                                                       isActive: true);
            var payablesToToggleOff = activeProjectRebateModels.Where(r => r.Type == RebateType.Payable);
            var receivablesToToggleOff = activeProjectRebateModels.Where(r => r.Type == RebateType.Receivable);

            SetActiveRebatesToInactiveIfTypeDisabled(receivablesToToggleOff, !model.ReceivableEnabled);
            SetActiveRebatesToInactiveIfTypeDisabled(payablesToToggleOff, !model.PayableEnabled);
        }

        /// <summary>
        /// The mapped names are read only for enabled types, so a disabled type leaves the model's
        /// variable and stream fields at their defaults.
        /// </summary>
        internal override void MapEntityToModel(RBTSetup entity, Models.Project model)
        {
            model.CopyProperties(entity);
            model.ReceivableEnabled = entity.Receivable;
            model.PayableEnabled = entity.Payable;
            // The status is taken from the latest calculation, not from stored setup data.
            model.Status = GetProjectStatus(entity);
            if (model.ReceivableEnabled)
            {
                model.ReceivableValueScalarVariable = entity.ReceivableCalculationBaseScalar.MappedToName;
                model.ReceivableQuantityScalarVariable = entity.ReceivableCalculationQTYScalar.MappedToName;
                model.ReceivableCalculationStream = entity.ReceivableCalculationStream.MappedToName;
            }
            if (model.PayableEnabled)
            {
                model.PayableValueScalarVariable = entity.PayableCalculationBaseScalar.MappedToName;
                model.PayableQuantityScalarVariable = entity.PayableCalculationQTYScalar.MappedToName;
                model.PayableCalculationStream = entity.PayableCalculationStream.MappedToName;
            }
        }

        /// <summary>
        /// All mapping lookups are scoped to the model's database.
        /// </summary>
        internal override void MapModelToEntity(Models.Project model, RBTSetup entity)
        {
            var databaseId = model.DatabaseId;
            entity.CopyProperties(model);
            entity.Receivable = model.ReceivableEnabled;
            entity.Payable = model.PayableEnabled;
            // For a disabled type, the entity's existing mapping references are left untouched
            // rather than cleared.
            if (entity.Receivable)
            {
                entity.ReceivableCalculationBaseScalar = GetOrCreateMapping(
                    databaseId,
                    model.ReceivableValueScalarVariable,
                    "SCALAR");
                entity.ReceivableCalculationQTYScalar = GetOrCreateMapping(
                    databaseId,
                    model.ReceivableQuantityScalarVariable,
                    "SCALAR");
                entity.ReceivableCalculationStream = GetOrCreateMapping(
                    databaseId,
                    model.ReceivableCalculationStream,
                    "STREAM");
            }
            if (entity.Payable)
            {
                entity.PayableCalculationBaseScalar = GetOrCreateMapping(
                    databaseId,
                    model.PayableValueScalarVariable,
                    "SCALAR");
                entity.PayableCalculationQTYScalar = GetOrCreateMapping(
                    databaseId,
                    model.PayableQuantityScalarVariable,
                    "SCALAR");
                entity.PayableCalculationStream = GetOrCreateMapping(
                    databaseId,
                    model.PayableCalculationStream,
                    "STREAM");
            }
            // Narrowing to byte uses C#'s default unchecked conversion, so a value above 255
            // wraps; for example, 256 becomes 0.
            entity.CalculationPrecision = (byte)model.CalculationPrecision;
            entity.DisplayPrecision = (byte)model.DisplayPrecision;
        }

        /// <summary>
        /// Success and Posting both map to Success. Any other status, or a project with no
        /// calculation, yields null.
        /// </summary>
        private ProjectStatus? GetProjectStatus(RBTSetup entity)
        {
            var latestCalculation = Rebates.Calculation.GetLatest(entity.ID);
            if (latestCalculation != null)
            {
                switch (latestCalculation.Status)
                {
                    case CalculationStatus.Success:
                    case CalculationStatus.Posting:
                        return ProjectStatus.Success;
                    case CalculationStatus.Queued:
                        return ProjectStatus.Queued;
                    case CalculationStatus.Running:
                        return ProjectStatus.Running;
                    case CalculationStatus.Failure:
                        return ProjectStatus.Failed;
                    case CalculationStatus.Cancelled:
                        return ProjectStatus.Canceled;
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the cube item by exact name. Single throws if the name matches none or more
        /// than one item, and a key of 0 is rejected. The new mapping gets a fresh Guid and is not
        /// added to RBTMappings here; it is reached through the entity reference it is assigned to.
        /// </summary>
        private RBTMapping CreateMapping(int? databaseId, string name, string type)
        {
            var mappedToID = 0;
            var reportForNotValidException = new Report("Project", name);

            switch (type)
            {
                case "BRANCH":
                    mappedToID = Rebates.Cube.GetDimensions(databaseId)
                                                  .Single(b => b.Value == name).Key;
                    break;
                case "SCALAR":
                    mappedToID = Rebates.Cube.GetScalars(databaseId)
                                                 .Single(s => s.Value == name).Key;
                    break;
                case "STREAM":
                    mappedToID = Rebates.Cube.GetStreams(databaseId)
                                                 .Single(s => s.Value == name).Key;
                    break;
                // Only BRANCH, SCALAR and STREAM are accepted; any other type is rejected with the
                // same report.
                default:
                    throw new NotValidException(reportForNotValidException);
            }

            if (mappedToID == 0)
            {
                throw new NotValidException(reportForNotValidException);
            }
            else
            {
                return new RBTMapping
                {
                    DatabaseId = databaseId,
                    ID = Guid.NewGuid(),
                    MappedToID = mappedToID,
                    MappedToName = name,
                    Type = type
                };
            }
        }

        private List<RBTMapping> GetMappings(int databaseId, string name, string type)
        {
            return Rebates.Entities.RBTMappings.Where(m => m.MappedToName == name
                                                        && m.Type == type
                                                        && m.DatabaseId == databaseId)
                                                        .ToList();
        }

        /// <summary>
        /// Reuses the first mapping with the same name, type and database, so projects that share a
        /// variable share one row; only when none exists is a new one built.
        /// </summary>
        private RBTMapping GetOrCreateMapping(int? databaseId, string name, string type)
        {
            var mapping = Rebates.Entities.RBTMappings.FirstOrDefault(
                                                        m => m.MappedToName == name
                                                          && m.Type == type
                                                          && m.DatabaseId == databaseId);
            if (mapping == null)
            {
                mapping = CreateMapping(databaseId, name, type);
            }
            return mapping;
        }

        /// <summary>
        /// Collects the messages from ValidateModel and adds NOT_UNIQUE when the trimmed,
        /// lowercased name matches any other setup, in any database. For example, " Spring "
        /// conflicts with "spring". Throws a single report if any message is present.
        /// </summary>
        private void Validate(Models.Project model)
        {
            var messages = ValidateModel(model);
            // Excluding the model's own ID lets an update keep its current name.
            var projectNames = Rebates.Entities.RBTSetups.Where(s => s.ID != model.ID)
                                                            .Select(s => s.Name.Trim().ToLower())
                                                            .ToList();

            if (!string.IsNullOrWhiteSpace(model.Name) && projectNames.Contains(model.Name.Trim().ToLower()))
            {
                messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report
                {
                    Type = nameof(Models.Project),
                    Name = model.ID.ToString(),
                    Messages = messages
                });
            }
        }

        /// <summary>
        /// Resetting ID to 0 and clearing the job, schedule, status and last-calculated fields
        /// makes Create insert a new row. The variable names are unchanged, so the clone reuses the
        /// same mappings. It is re-read so the result reflects the stored entity.
        /// </summary>
        public Models.Project Clone(int id, string clonedProjectName)
        {
            var project = GetByID(id);
            project.Name = clonedProjectName;
            project.ID = 0;
            project.JobID = null;
            project.LastCalculated = null;           
            project.ScheduleID = null;
            project.Status = null;
            Create(project);
            return GetByID(project.ID);
        }

        private void CheckUserDatabaseAccess(int? databaseId)
        {
            // Access is always judged for the signed-in user from the master context, not for any
            // user named in the model.
            var userID = Rebates.Master.User.ID;
            List<int> userDatabaseIds = GetUserDatabaseIds(userID);
            if (databaseId != null && !userDatabaseIds.Contains((int)databaseId))
            {
                throw new NotAuthorisedException($"Cannot complete request. The user does not have access to database ({databaseId}).");
            }
        }

        private List<int> GetUserDatabaseIds(int userID)
        {
            return Rebates.Master.DatabaseRepository.GetAllForUser_Mini(userID).Select(d => d.ID).ToList();
        }

        private void SetModifiedDateAndUser(Models.Project model)
        {
            // UTC time is used for the stamp.
            model.ModifiedOn = DateTime.UtcNow;
            model.ModifiedBy = Rebates.Master.User.Name;
        }

        private Models.Project AddRuleCountsToProject(Models.Project model)
        {
            // RuleCount becomes null if the setup no longer exists; otherwise it is the number of
            // master headers.
            model.RuleCount = Rebates.Entities.RBTSetups.Find(model.ID)?.RBTMasterHeaders.Count;
            return model;
        }
    }
}
