/*
 * Manages custom actions stored through an Entity Framework context: authorised create, update,
 * clone, delete and user sharing, plus running actions and tracking their job state on the entity.
 * A run loads the entity, checks the caller may run it, binds parameters, turns the entity into a
 * C# or SQL runnable according to its language, and hands that to a matching execution engine
 * inside a timed and audited wrapper. After each run, the next run time is recomputed from the
 * schedule. If the schedule names a follow-on action, that action is run in the same call chain.
 * Validation rejects duplicate names, unknown languages or types, and schedules that
 * DoesTriggerInfiniteLoop reports as looping. Entity changes go through the shared MasterEntities
 * context, so each SaveChanges persists whatever is pending there, not only the current method's
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.CustomActions;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Exceptions;
using Dorlavex.Master.Helpers.CodeExecution;
using Dorlavex.Master.Helpers.Job;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.SharedModels;
using Dorlavex.Sync.Processing;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Models;
using Shared.Validation;
using Dorlavex.Master.Models;
using Shared.Job;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.CustomAction;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Loggers.CustomActions;
using Dorlavex.Master.Repositories;
using Shared.App.Session;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Entity lookup, mapping, paging and base validation (GetEntityByID, FindEntityByID,
    /// CreateModelFromEntity, Query, ValidateModel) are inherited from MasterEntityContext and used
    /// throughout.
    /// </summary>
    public class CustomActionContext : MasterEntityContext<CustomAction, EFCustomAction>,
        ICustomActionRepository
    {
        private ICoreDatabasePlaceholderResolver CoreDatabasePlaceholderResolver { get; }
        private IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }
        private IParameterContext ParameterContext { get; }
        private ISystemSettingRepository SystemSettings { get; }
        private IInternalLogAuditContext AuditLogger { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private IScheduleHelper ScheduleHelper { get; }
        private ICustomActionCodeRepository CustomActionCodeRepository { get; }
        private bool EnableCSharpCustomActionDebugInfo { get; }
        private IMasterEntities MasterEntities { get; }

        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private IOrganisation Organisation { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        /// <summary>
        /// Static, so every instance shares one NLog logger named after this class.
        /// </summary>
        protected static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// WARNING: For use internally in other call stacks only. DO NOT use in place of regular authentication.
        /// Makes sure the user is allowed to run the custom action.
        /// </summary>
        internal void AuthoriseRunCustomAction(EFCustomAction customAction, int? databaseID = null)
        {
            // Superusers skip every membership check, including the database checks below.
            if (AuthorisationUser.IsSuperUser())
                return;// do not do any more checks

            // Otherwise the action must be among the current user's own custom actions; a missing
            // match throws before any database check is made.
            var userCanRunCustomAction = Master.UserEntity.CustomActions.Any(e => e.ID == customAction.ID);
            if (!userCanRunCustomAction)
                throw new NotAuthorisedException();

            // The database checks run only when a database is named, and then both the action and
            // the user must be linked to it. For example, with the action linked to databases 2
            // and 5 and the user linked to 5 only, databaseID 5 passes and 2 fails on the user
            // check.
            if (databaseID != null)
            {
                var customActionIncludesDatabase = customAction.CustomActionDatabases.Any(d => d.DatabaseID == databaseID);
                if (!customActionIncludesDatabase)
                    throw new NotAuthorisedException();

                var userHasDatabase = Master.UserEntity.UserDatabases.Any(d => d.DatabaseID == databaseID);
                if (!userHasDatabase)
                    throw new NotAuthorisedException();
            }
        }


        internal CustomActionContext(
            MasterContext master,
            IMasterEntities masterEntities,
            IAuthorisationRequestor authorisationUser,
            IInternalLogAuditContext auditLogger,
            IDatabaseBuildFlagManager databaseBuildFlagManager,
            ISystemSettingRepository systemSettings,
            IParameterContext parameterContext,
            IScheduleHelper scheduleHelper,
            IFeatureFlagRepository featureFlagRepository,
            IOrganisationProvider organisationProvider,
            ICustomActionCodeRepository customActionCodeRepository,
            IDatabaseRepository databaseRepository,
            IMasterSqlConnectionFactory masterSqlConnectionFactory,
            ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver,
            IApplicationErrorLogger applicationErrorLogger
        ) : base(master, masterEntities, authorisationUser)
        {
            ParameterContext = parameterContext;
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            MasterEntities = masterEntities;
            // Pairs the model property Group with the entity column GroupName, matched
            // case-insensitively, for base-class code that translates model names into entity
            // names.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "Group", "GroupName" } };
            // TryParse leaves the value false when the setting is absent or not a valid boolean,
            // so C# debug info stays off unless the setting is explicitly true.
            bool.TryParse(ConfigurationManager.AppSettings.Get("EnableCSharpCustomActionDebugInfo"), out var enableCSharpCustomActionDebugInfo);
            EnableCSharpCustomActionDebugInfo = enableCSharpCustomActionDebugInfo;
            SystemSettings = systemSettings;
            AuditLogger = auditLogger;
            ScheduleHelper = scheduleHelper;
            FeatureFlagRepository = featureFlagRepository;
            Organisation = organisationProvider.Organisation;
            CustomActionCodeRepository = customActionCodeRepository;
            DatabaseRepository = databaseRepository;
            MasterSqlConnectionFactory = masterSqlConnectionFactory;
            CoreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
            ApplicationErrorLogger = applicationErrorLogger;
        }

        public void Create(CustomAction model)
        {
            // Only superusers may create. The C# restriction is checked before general validation,
            // so a restricted language is reported on its own.
            AuthorisationUser.AuthoriseSuperuser();

            if (IsCustomActionCSharpRestricted(model))
            {
                // The message is the localised format string filled in with the requested
                // language.
                throw new NotValidException(
                    new Report("CustomAction", model.Name, new List<Message>
                    {
                        new Message("Language", string.Format(MultiLingual.LanguageResources.Language.CANNOT_CREATE_CUSTOM_ACTION_WITH_LANGUAGE, model.Language))
                    })
                );
            }

            // Validate throws NotValidException carrying every problem it found, so nothing is
            // added to the context unless the model passes.
            Validate(model);
            var newCustomAction = new EFCustomAction();
            MapModelToEntity(model, newCustomAction);
            MasterEntities.EFCustomActions.Add(newCustomAction);
            MasterEntities.SaveChanges();

            // The generated key is known only after SaveChanges, so it is copied back onto the
            // caller's model here.
            model.ID = newCustomAction.ID;
        }

        #region CRUD Override

        public void Delete(int id)
        {
            AuthorisationUser.AuthoriseSuperuser();

            var entity = GetEntityByID(id);
            // Actions that belong to a solution cannot be deleted one by one; the check throws
            // before anything is removed.
            if (entity.SolutionID.HasValue)
            {
                var messages = new List<Message>
                {
                    new Message($"CANNOT_DELETE_SOLUTION_ITEM:CustomAction:{entity.Name}")
                };
                throw new NotValidException(new Report("CustomAction", id.ToString(), messages));
            }

            // The removal is only staged at this point. The result table is dropped before saving,
            // so if the drop throws, the SaveChanges below is not reached and this call deletes no
            // row.
            Delete(entity);
            Master.SyncSqlConnection.DropTable(entity.ResultTableName);
            MasterEntities.SaveChanges();
        }

        public void Delete(List<int> ids)
        {
            // Each id is deleted on its own, so one failure does not stop the rest. Failures are
            // gathered into a single exception that is thrown at the end.
            var exception = new BulkOperationException();
            var passCount = 0;
            var failCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    Delete(id);
                    passCount++;
                }
                catch (Exception ex)
                {
                    // GetEntityIdentifier falls back to the numeric id when FindEntityByID returns
                    // null, for example when the failure came from an id that does not exist.
                    exception.Add(ex, "CustomAction", id.ToString(), GetEntityIdentifier(id));
                    failCount++;
                }
            }

            // The counts are always set, but the exception is thrown only when it holds at least
            // one report.
            exception.PassCount = passCount;
            exception.FailCount = failCount;

            if (exception.Reports.Any())
            {
                throw exception;
            }
        }

        public IEnumerable<CustomActionSummary> GetAll()
        {
            // A null search means no filtering by name or description.
            return GetAll(null);
        }

        public IEnumerable<CustomActionSummary> GetAll(
            string search
        )
        {
            // Uses a default-constructed PageRequest and returns only that page's Results list.
            var request = new PageRequest();
            var result = GetAll(request, search);
            return result.Results.ToList();
        }

        public PageResponse<CustomActionSummary> GetAll(PageRequest request, string search = null, string type = null)
        {
            // Listing requires the Administration_Solutions permission.
            Master.Authorise("Administration_Solutions");

            // Both flags add Code and JobMessage to the exclusion list, because summaries do not
            // use them.
            var optimisedQuery = BuildOptimisedQuery(true, true);
            // AsQueryable over a raw SqlQuery result wraps an in-memory sequence. The search and
            // type filters below therefore run in memory after the SQL has fetched every row, not
            // in the database.
            var dbQuery = MasterEntities.EFCustomActions.SqlQuery(optimisedQuery).AsQueryable();
            if (!string.IsNullOrWhiteSpace(search))
            {
                // This is a case-insensitive substring match on the name, or on the description
                // when there is one. For example, search "Rebate" matches the name "Monthly rebate
                // run".
                dbQuery = dbQuery.Where(e => e.Name.ToLower().Contains(search.ToLower())
                || (e.Description != null && e.Description.ToLower().Contains(search.ToLower())));
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                // The type must equal the given value ignoring case, so "query" matches "Query".
                dbQuery = dbQuery.Where(e => e.Type.ToLower() == type.ToLower());
            }

            // Query applies the request's paging and returns the total count through queryCount.
            // ToList materialises the page before each row is mapped to a summary.
            var results = Query(out var queryCount, dbQuery, request)
                .ToList()
                .Select(MapEntityToSummary);

            return new PageResponse<CustomActionSummary>(results, queryCount);
        }

        public IEnumerable<CustomActionSummary> GetAllForRebates()
        {
            var request = new PageRequest();
            var result = GetAllForRebates(request);
            return result.Results;
        }

        public PageResponse<CustomActionSummary> GetAllForRebates(PageRequest request)
        {
            // Unlike GetAll, this starts from the entity set itself, so the type filter is
            // translated to SQL and every column is loaded.
            IQueryable<EFCustomAction> dbQuery = MasterEntities.EFCustomActions;

            dbQuery = dbQuery.Where(e => e.Type.ToLower() == MasterConstants.CustomActionTypes.RebateCalculation.ToLower());


            var results = Query(out var queryCount, dbQuery, request)
                .ToList()
                .Select(MapEntityToSummary);

            return new PageResponse<CustomActionSummary>(results, queryCount);
        }

        public CustomAction GetByID(int id, bool bypassAuth = false)
        {
            // Passing bypassAuth as true skips the privileged-user check, so callers that do this
            // must already have authorised the request.
            if (bypassAuth == false)
            {
                AuthorisationUser.AuthorisePrivilegedUser();
            }

            var entity = GetEntityByID(id);

            var model = CreateModelFromEntity(entity);

            // TriggeredBy lists the actions whose schedules start this one when they finish.
            AssignTriggeredBy(model);

            // Under the C# restriction, the model's code for a CSharp or JsonSync action is
            // overwritten by AssignCode with the copy from CustomActionCodeRepository.
            if (IsCustomActionCSharpRestricted(model))
            {
                AssignCode(model);
            }

            return model;
        }

        public CustomActionSummary GetSummaryByID(int id, bool bypassAuth = false)
        {
            if (bypassAuth == false)
            {
                AuthorisationUser.AuthorisePrivilegedUser();
            }

            var entity = GetEntityByID(id);

            return MapEntityToSummary(entity);
        }

        private CustomActionSummary MapEntityToSummary(EFCustomAction entity)
        {
            // JobID.Create turns the stored string into the JobID value that the summary carries.
            var jobId = JobID.Create(entity.JobID);
            // Each summary calls GetTriggeredBy, which loads and parses every custom action's
            // schedule, so a page of N summaries parses all schedules N times.
            var triggeredBy = GetTriggeredBy(entity.ID);

            return new CustomActionSummary(
                entity.ID,
                entity.Type,
                entity.Name,
                entity.ScheduleJSON,
                entity.NextRun,
                entity.Description,
                entity.GroupName,
                entity.Language,
                entity.SolutionID,
                jobId,
                entity.JobStatus,
                entity.JobMessage,
                entity.JobStart,
                triggeredBy
            );
        }

        public List<string> GetDistinctGroups()
        {
            // Distinct runs in the database; null and blank group names are removed afterwards in
            // memory.
            return MasterEntities.EFCustomActions
                .Select(e => e.GroupName).Distinct().ToList()
                .Where(g => !string.IsNullOrWhiteSpace(g)).ToList();
        }

        /// <summary>
        /// Logs the message, then marks the action Failed with that message and clears JobStart.
        /// JobID is kept only when preserveJobId is true, as CreateRunnableFromEntity does when
        /// fetching code fails.
        /// </summary>
        public void SetToFailed(int id, string message, bool preserveJobId = false)
        {
            Logger.Error(message);
            var entity = GetEntityByID(id);
            entity.JobID = preserveJobId ? entity.JobID : null;
            entity.JobMessage = message;
            entity.JobStart = null;
            entity.JobStatus = MasterConstants.CustomActionJobStatuses.Failed;
            MasterEntities.SaveChanges();
        }

        public void SetToQueued(int id)
        {
            var entity = GetEntityByID(id);
            // Resets job tracking for a new submission: JobSubmitted is stamped in UTC, and the
            // previous id, message, start and finish are cleared.
            entity.JobID = null;
            entity.JobMessage = null;
            entity.JobStart = null;
            entity.JobSubmitted = DateTime.UtcNow;
            entity.JobFinished = null;
            entity.JobStatus = MasterConstants.CustomActionJobStatuses.Queued;
            MasterEntities.SaveChanges();
        }

        public void Cancel(int customActionID)
        {
            // GetByID applies its privileged-user check and Update then requires a superuser, so
            // cancelling by id must pass both checks.
            Cancel(GetByID(customActionID));
        }

        public void Cancel(CustomAction model)
        {
            // The cancellation note is appended to any existing message. The full Update path,
            // with its validation and restrictions, persists the change.
            model.JobStatus = MasterConstants.CustomActionJobStatuses.Canceled;
            model.JobMessage += "Execution Cancelled.";

            Update(model);
        }

        public void Update(CustomAction model)
        {
            // Superuser only. Validation runs before the stored entity is loaded, so invalid input
            // is rejected whatever the stored state.
            AuthorisationUser.AuthoriseSuperuser();
            Validate(model);

            var entity = GetEntityByID(model.ID);

            var messages = new List<Message>();
            // Solution items are read-only. The message is collected rather than thrown so that
            // any language problem below is reported together with it.
            if (entity.SolutionID.HasValue)
            {
                messages.Add(new Message("Name", $"CANNOT_UPDATE_SOLUTION_ITEM:CustomAction:{entity.Name}"));
            }

            // Restrict custom action type when feature flag is off
            if (IsCustomActionCSharpRestricted(model))
            {
                // Under the restriction the stored code is kept, so C# code cannot be edited.
                // Changing an SQL action to CSharp or JsonSync is also refused.
                model.Code = entity.Code;
                if (entity.Language == MasterConstants.CustomActionLanguageTypes.SQL)
                {
                    messages.Add(new Message("Language", MultiLingual.LanguageResources.Language.INVALID_VALUE));
                }
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("CustomAction", model.ID.ToString(), messages));
            }

            // Schedule fields are always taken from the stored entity, so Update leaves scheduling
            // unchanged. UpdateSchedule is the way to change ScheduleJSON on an existing action.
            model.NextRun = entity.NextRun;
            model.ScheduleJSON = entity.ScheduleJSON;

            MapModelToEntity(model, entity);
            MasterEntities.SaveChanges();
        }

        public void UpdateJobID(int id, JobID jobID)
        {
            var entity = GetEntityByID(id);
            // The JobID value is converted to its string form for storage; the job status and
            // other job fields are left as they are.
            entity.JobID = (string)jobID;

            MasterEntities.SaveChanges();
        }

        public void UpdateSchedule(int id, Schedule schedule)
        {
            // Only a privileged user may change a schedule.
            AuthorisationUser.AuthorisePrivilegedUser();

            var entity = GetEntityByID(id);
            entity.ScheduleJSON = schedule.ToJson();
            // A blank Frequency means there is no recurring run, so NextRun is cleared; otherwise
            // ScheduleHelper computes it from the schedule.
            entity.NextRun = string.IsNullOrWhiteSpace(schedule.Frequency) ? null : (DateTime?)ScheduleHelper.CalculateNextRun(schedule);

            // The model is rebuilt from the modified entity so that the new schedule, including
            // its trigger, goes through Validate and the loop check before it is saved.
            var model = CreateModelFromEntity(entity);

            Validate(model);

            MasterEntities.SaveChanges();
        }

        internal void CloneForUser(int fromUserID, EFUser toUserEntity)
        {
            // Grants the target user every custom action shared with the source user. The
            // additions are only tracked here and are persisted by a later SaveChanges on the
            // shared context.
            var fromUserEntity = Master.Users.GetEntityByID(fromUserID);

            var entitiesAssociatedWithUser = MasterEntities.EFCustomActions.Where(
                customAction => customAction.Users.Select(user => user.ID).Contains(fromUserEntity.ID));
            foreach (var entity in entitiesAssociatedWithUser)
            {
                entity.Users.Add(toUserEntity);
            }
        }

        /// <summary>
        /// WARNING: Do not call or use this from outside MasterContext, internal use only.
        /// </summary>
        internal void Delete(EFCustomAction customAction)
        {
            // Only stages the removal in the context. The caller must save, and the public Delete
            // also drops the result table.
            MasterEntities.EFCustomActions.Remove(customAction);
        }

        public CustomAction Clone(int id, string customActionName, bool includeUsers)
        {
            AuthorisationUser.AuthoriseSuperuser();

            // The copy takes definition fields only, not job state or the solution link, so it
            // starts as a standalone action with no job id or status.
            var original = GetEntityByID(id);
            var clone = new CustomAction
            {
                Name = customActionName,
                Code = original.Code,
                Description = original.Description,
                Group = original.GroupName,
                Icon = original.Icon,
                Language = original.Language,
                NextRun = original.NextRun,
                ScheduleJSON = original.ScheduleJSON,
                Type = original.Type,
            };

            // The restriction is checked on the copy, so a C# or JsonSync action cannot be
            // duplicated while C# access is restricted.
            if (IsCustomActionCSharpRestricted(clone))
            {
                throw new NotValidException(
                    new Report("CustomAction", clone.Name, new List<Message>
                    {
                        new Message("Language", string.Format(MultiLingual.LanguageResources.Language.CANNOT_CREATE_CUSTOM_ACTION_WITH_LANGUAGE, clone.Language))
                    })
                );
            }

            Validate(clone);
            var newCustomAction = new EFCustomAction();
            MapModelToEntity(clone, newCustomAction);
            MasterEntities.EFCustomActions.Add(newCustomAction);

            // Parameters are copied field by field, leaving out the key, the owner id and the
            // owner navigation, and are then pointed at the new action.
            foreach (var parameter in original.Parameters)
            {
                var newParameter = new EFParameter();
                newParameter.CopyProperties(
                    parameter,
                    readOnlyProperties: new List<string>(new[] { "ID", "CustomActionID", nameof(EFParameter.CustomAction) })
                );
                newParameter.CustomActionID = newCustomAction.ID;
                MasterEntities.EFParameters.Add(newParameter);
            }

            // Database links and, if requested, shared users are copied only for Query actions,
            // the one type ValidateCanShareWithUsers allows to be shared.
            if (original.Type.ToLower() == MasterConstants.CustomActionTypes.Query.ToLower())
            {
                foreach (var database in original.CustomActionDatabases)
                {
                    var newCustomActionDatabase = new EFCustomActionDatabase();
                    newCustomActionDatabase.CopyProperties(
                        database,
                        readOnlyProperties: new List<string>(
                            new[] { "ID", "CustomActionID", nameof(EFCustomActionDatabase.CustomAction), nameof(EFCustomActionDatabase.Database) })
                    );
                    newCustomActionDatabase.CustomActionID = newCustomAction.ID;
                    MasterEntities.EFCustomActionDatabases.Add(newCustomActionDatabase);
                }

                if (includeUsers)
                {
                    foreach (var user in original.Users)
                    {
                        newCustomAction.Users.Add(user);
                    }
                }
            }

            // A single save writes the action together with its parameters, database links and
            // users.
            MasterEntities.SaveChanges();
            return CreateModelFromEntity(newCustomAction);
        }

        protected override void MapEntityToModel(EFCustomAction entity, CustomAction model)
        {
            // JobID is mapped separately from the base mapping, turning the stored string into a
            // JobID value; MapModelToEntity converts it back to a string.
            base.MapEntityToModel(entity, model);
            model.JobID = JobID.Create(entity.JobID);
        }

        protected override void MapModelToEntity(CustomAction model, EFCustomAction entity)
        {
            base.MapModelToEntity(model, entity);
            entity.JobID = (string)model.JobID;
        }

        private static string GetFilesAbsolutePath(string baseTempFilesPath, int userID, int customActionID)
        {
            // Returns null when no base temp path is set. Otherwise the per-user, per-action
            // folder is created if it is missing. For example, base B, user 12 and action 5 give B
            // combined with User12 and CustomAction5.
            string filesAbsolutePath = null;
            if (string.IsNullOrEmpty(baseTempFilesPath) == false)
            {
                filesAbsolutePath = Path.Combine(baseTempFilesPath, GetFilesRelativePath(userID, customActionID));
                if (!Directory.Exists(filesAbsolutePath))
                {
                    Directory.CreateDirectory(filesAbsolutePath);
                }
            }

            return filesAbsolutePath;
        }

        private void AssignTriggeredBy(CustomAction model)
        {
            model.TriggeredBy = GetTriggeredBy(model.ID);
        }

        private void AssignCode(CustomAction model)
        {
            try
            {
                model.Code = CustomActionCodeRepository.GetCode(model);
            }
            catch (Exception e)
            {
                // A fetch failure is not propagated. The model gets a placeholder comment as its
                // code, so reading the action still succeeds.
                Logger.Error(e, "Failed to fetch code for custom action {customActionID}", model.ID);
                model.Code = "// Failed to retrieve custom action code. Please try again later.";
            }
        }

        private IEnumerable<MiniCustomActionDto> GetTriggeredBy(int customActionID)
        {
            // Only the schedule, id and name are fetched, and every schedule is then parsed in
            // memory. An action is included when its schedule's Trigger equals customActionID: if
            // action 7's schedule has Trigger 3, then GetTriggeredBy(3) lists action 7.
            return MasterEntities.EFCustomActions
                .Select(customAction => new { customAction.ScheduleJSON, customAction.ID, customAction.Name })
                .ToList()
                .Where(
                    customAction =>
                    {
                        var schedule = Schedule.FromJson(customAction.ScheduleJSON);
                        return schedule != null && schedule.Trigger == customActionID;
                    }
                )
                .Select(customAction => new MiniCustomActionDto { ID = customAction.ID, Title = customAction.Name });
        }

        public string GetFilesAbsolutePath(int customActionID)
        {
            // Built from the current user's id, so each user gets a separate files folder for the
            // same action.
            return GetFilesAbsolutePath(Master.TempFilesLocation, Master.User.ID, customActionID);
        }

        private static string GetFilesRelativePath(int userID, int customActionID)
        {
            return Path.Combine($"User{userID}", $"CustomAction{customActionID}");
        }


        private void AuditCustomActionRun(EFCustomAction customAction, int? databaseID = null, int? dataRowsProcessed = null)
        {
            // A row count is given only by query-driven runs.
            if (dataRowsProcessed != null)
                Logger.Info("{dataRowsProcessed} Query data rows processed.", dataRowsProcessed);

            EFDatabase databaseEntity = null;
            // The database entity is looked up only when an id is given; otherwise null is passed
            // to the audit call.
            if (databaseID != null)
                databaseEntity = DatabaseRepository.GetEntityByID(databaseID);
            if (dataRowsProcessed != null)
                AuditLogger.LogCustomActionRan(customAction.Name, databaseEntity, dataRowsProcessed);
            else
                AuditLogger.LogCustomActionRan(customAction.Name, databaseEntity);

            // Saves any pending context changes once the audit call has been made.
            MasterEntities.SaveChanges();
        }

        private string GetEntityIdentifier(int id)
        {
            var entity = FindEntityByID(id);
            if (entity != null)
            {
                return entity.Name;
            }

            return id.ToString();
        }


        /// <summary>
        /// For query-driven runs, one application error entry is written per failed row code, each
        /// naming the action and that row's error. If no codes were recorded, a single entry with
        /// the exception message is written instead.
        /// </summary>
        private void LogQueryCustomActionException(QueryCustomActionException exception)
        {
            if (exception.ErrorEntityCodes.Any())
            {
                foreach (var (code, error) in exception.ErrorEntityCodes)
                {
                    ApplicationErrorLogger.LogError(
                        "Custom Action: " + exception.CustomAction.Name + Environment.NewLine +
                        "Code: " + code + Environment.NewLine +
                        error.GetMessage(),
                        "CUSTOM ACTION");
                }
            }
            else
            {
                ApplicationErrorLogger.LogError(
                    "Custom Action: " + exception.CustomAction.Name + Environment.NewLine + exception.GetMessage(),
                    "CUSTOM ACTION");
            }
        }

        private string BuildOptimisedQuery(bool excludeCode, bool excludeJobMessage)
        {
            // The alias map pairs Schedule with ScheduleJSON. Navigation collections are always
            // excluded, while Code and JobMessage are excluded only on request. GetAll runs the
            // resulting text as raw SQL.
            var columnAliases = new Dictionary<string, string>
            {
                {"Schedule", "ScheduleJSON"},
            };
            var exclusions = new List<string>()
            {
                "CustomActionHistories",
                "Solution",
                "Users",
                "Parameters",
                "CustomActionDatabases"
            };

            if (excludeCode)
                exclusions.Add(nameof(EFCustomAction.Code));
            if (excludeJobMessage)
                exclusions.Add(nameof(EFCustomAction.JobMessage));

            return exclusions.SelectStarMinus<EFCustomAction>(columnAliases, "dbo", "Export");
        }

        #endregion CRUD Override

        #region Partial Update

        public void AddUser(int customActionID, int userID)
        {
            AuthorisationUser.AuthoriseSuperuser();
            var entity = GetEntityByID(customActionID);
            // Only Query actions can be shared; other types throw before any user is loaded.
            ValidateCanShareWithUsers(entity);

            var usersOfCustomAction = entity.Users;
            // Adding a user who already has access changes nothing and saves nothing.
            var customActionAlreadySharedWithUser = usersOfCustomAction.Any(u => u.ID == userID);
            if (customActionAlreadySharedWithUser == false)
            {
                var user = Master.Users.GetEntityByID(userID);
                entity.Users.Add(user);
                MasterEntities.SaveChanges();
            }
        }

        public void AddUsers(int customActionID, IEnumerable<UserId> userIDs)
        {
            AuthorisationUser.AuthoriseSuperuser();
            var entity = GetEntityByID(customActionID);
            ValidateCanShareWithUsers(entity);

            // Duplicates are skipped, including repeats within userIDs, because a user added in
            // one pass is already in entity.Users on the next. One SaveChanges covers all the
            // additions.
            foreach (var userID in userIDs)
            {
                var usersOfCustomAction = entity.Users;
                var customActionAlreadySharedWithUser = usersOfCustomAction.Any(u => u.ID == userID.Value);
                if (customActionAlreadySharedWithUser == false)
                {
                    var user = Master.Users.GetEntityByID(userID.Value);
                    entity.Users.Add(user);
                }
            }

            MasterEntities.SaveChanges();
        }

        public List<int> GetUserIDs(int customActionID)
        {
            AuthorisationUser.AuthoriseSuperuser();
            var entity = GetEntityByID(customActionID);
            // Returns the ids of linked users. Unlike the sharing methods, it accepts actions of
            // any type.
            var userIDs = entity.Users.Select(u => u.ID).ToList();
            return userIDs;
        }

        public void RemoveAllSharedUsers(int id)
        {
            AuthorisationUser.AuthoriseSuperuser();
            var entity = GetEntityByID(id);
            // Clearing is allowed only on Query actions, matching the other sharing rules.
            ValidateCanShareWithUsers(entity);

            entity.Users.Clear();
            MasterEntities.SaveChanges();
        }


        private static void ValidateCanShareWithUsers(EFCustomAction entity)
        {
            // The type comparison ignores case, so "query" and "QUERY" both count as shareable.
            if (entity.Type.ToLower() != MasterConstants.CustomActionTypes.Query.ToLower())
            {
                var messages = new List<Message> { new Message("NON_QUERY_CUSTOM_ACTION_CANNOT_BE_SHARED") };
                throw new NotValidException(new Report("CustomAction", entity.ID.ToString(), messages));
            }
        }

        #endregion Partial Update

        #region Action Overloads

        /// <summary>
        /// Checks if there is already a scheduled execution in progress for a custom action
        /// Designed to prevent per custom action locking
        /// </summary>
        public void CheckCanStartNewRun(int id)
        {
            // This method only loads the entity by id; the check itself is made by the entity's
            // own method.
            var customAction = GetEntityByID(id);
            customAction.CheckCanStartNewRun();
        }

        public GridResponse GetExecutionResults(int id, string jobID, GridRequest request)
        {
            AuthorisationUser.AuthoriseSuperuser();
            var customAction = GetEntityByID(id);
            // Results are served only for a completed run whose JobID matches the one the caller
            // holds. A newer run started elsewhere therefore makes an older request fail instead
            // of returning rows it did not produce.
            if (customAction.JobStatus != MasterConstants.CustomActionJobStatuses.Complete)
            {
                var messages = new List<Message> { new Message("Preview execution must finish before attempting to retrieve the results.") };
                throw new NotValidException(new Report("CustomAction", id.ToString(), messages));
            }

            if (customAction.JobID != jobID)
            {
                var messages = new List<Message> { new Message("The preview has been executed again more recently elsewhere and the result has changed. Please run the preview again.") };
                throw new NotValidException(new Report("CustomAction", id.ToString(), messages));
            }

            // Reads the whole result table with a 3600-second command timeout. GridResponse builds
            // the response from the full table and the request.
            var dataTable = Master.MasterSqlConnection.DataTable(
                $"select * from {customAction.EscapedResultTableName}",
                TimeSpan.FromSeconds(60 * 60)
            );

            return GridResponse.FromDataTable(dataTable, request);
        }

        public LoggingMDLC GetRunLoggingMDLC(int customActionID, bool isScheduledRun, bool isRunAsJob, CustomActionsJobService service)
        {
            return new LoggingMDLC(customActionID, this, isScheduledRun, isRunAsJob, service);
        }

        public void LogStart(int id, CustomActionTrigger trigger)
        {
            CustomActionStartLogger.Log(id, trigger);
        }

        public void Run(int id, int? databaseID, Dictionary<string, string> userParameterValues, bool isAdHoc = false)
        {
            // The entity is loaded outside the try block, so a missing id fails without an audit
            // entry. Anything that fails later, including authorisation, is still audited by the
            // finally block.
            var customAction = GetEntityByID(id);
            try
            {
                AuthoriseRunCustomAction(customAction, databaseID);
                // User-supplied values are bound with Bind's default options, whereas job runs
                // pass includeSecrets as false.
                var parameterBindingProvider = CreateParameterBindingProvider(id, userParameterValues, null);
                var customActionProcess = CreateRunnableFromEntity(customAction, parameterBindingProvider.Bind());
                // The run is timed, and the duration is logged even when the run throws.
                InvokeTimedAction(
                    customAction,
                    () => Execute(customActionProcess, customAction, isRunAsJob: false, CancellationToken.None, isAdHoc)
                );
            }
            finally
            {
                AuditCustomActionRun(customAction, databaseID);
            }
        }

        public void RunAsJob(int id, CancellationToken cancellationToken)
        {
            var customAction = GetEntityByID(id);
            try
            {
                // Job runs check only the action membership, since no database is named.
                AuthoriseRunCustomAction(customAction);
                var parameterBindingProvider = CreateParameterBindingProvider(id, null, null);
                // Secrets are left out of the bound values for job runs.
                var customActionProcess = CreateRunnableFromEntity(customAction, parameterBindingProvider.Bind(includeSecrets: false));
                InvokeTimedAction(
                    customAction,
                    () => Execute(customActionProcess, customAction, isRunAsJob: true, cancellationToken)
                );
            }
            catch (Exception e) when (!(e is JobRunException))
            {
                // ensures that the action was marked failed when needed
                SetToFailed(id, e.GetMessage());
                // The bare rethrow keeps the original stack trace. JobRunException is excluded by
                // the filter, so such failures are not marked failed again here.
                throw;
            }
            finally
            {
                // An audit entry is written whether the job succeeded or not.
                AuditCustomActionRun(customAction);
            }
        }

        public void RunFromQuery(int id, int databaseID, Dictionary<string, string> userParameterValues, IQueryDataProvider dataProvider)
        {
            var customActionEntity = GetEntityByID(id);
            // Counts the rows that ran without error. It is audited in the finally block even when
            // rows fail: 5 rows with 2 failures give 3.
            var dataRowsProcessed = 0;

            try
            {
                AuthoriseRunCustomAction(customActionEntity, databaseID);
                var parameterBindingProvider = CreateParameterBindingProvider(id, userParameterValues, dataProvider);
                var errorEntityCodes = new List<(string code, Exception exception)>();
                // Before any row runs, the data provider receives the action's parameters and the
                // effective values, including secrets, through RequireAsProperties.
                dataProvider.RequireAsProperties(Master.Parameters.GetAllForCustomActionInternal(id),
                    parameterBindingProvider.EffectiveValuesWithSecrets);

                InvokeTimedAction(
                    customActionEntity,
                    () =>
                    {
                        foreach (var row in dataProvider.DataToIntegrate.Rows.OfType<DataRow>())
                        {
                            try
                            {
                                // Each row gets its own binding and runnable, so values from one
                                // row never reach another.
                                var parameters = parameterBindingProvider.Bind(bindToDataRow: row);
                                var customActionProcess = CreateRunnableFromEntity(customActionEntity, parameters);

                                Execute(customActionProcess, customActionEntity, isRunAsJob: false, CancellationToken.None);
                                dataRowsProcessed++;
                            }
                            catch (Exception e)
                            {
                                // A failing row is recorded under its Code column value, and the
                                // loop moves on to the next row.
                                errorEntityCodes.Add((row["Code"]?.ToString(), e));
                            }
                        }
                    }
                );

                // Row failures are raised together once all rows have been tried. Each recorded
                // code becomes its own application error entry in the catch below.
                if (errorEntityCodes.Any())
                {
                    throw new QueryCustomActionException(CreateModelFromEntity(customActionEntity), errorEntityCodes);
                }
            }
            catch (QueryCustomActionException exception)
            {
                LogQueryCustomActionException(exception);

                // Rethrown after logging so that callers still see the failure.
                throw;
            }
            finally
            {
                AuditCustomActionRun(customActionEntity, databaseID, dataRowsProcessed);
            }
        }

        public void RunManually(int id, CancellationToken cancellationToken)
        {
            // Manual runs require a privileged user rather than action membership. They run as a
            // job with secrets excluded and are flagged as ad hoc.
            AuthorisationUser.AuthorisePrivilegedUser();

            var customActionEntity = GetEntityByID(id);
            var parameterBindingProvider = CreateParameterBindingProvider(id, null, null);
            var customActionProcess = CreateRunnableFromEntity(customActionEntity, parameterBindingProvider.Bind(includeSecrets: false));
            InvokeTimedAction(
                customActionEntity,
                () => Execute(customActionProcess, customActionEntity, isRunAsJob: true, cancellationToken, isAdHoc: true)
            );
        }

        #endregion Action Overloads

        private void Execute(
            IRunnable runnable,
            EFCustomAction customAction,
            bool isRunAsJob,
            CancellationToken cancellationToken,
            bool isAdHoc = false)
        {
            // Matching on the runtime type selects the generic overload with the concrete type, so
            // CreateEngine receives GeneralCSharpCustomAction or SqlCustomAction as T.
            switch (runnable)
            {
                case GeneralCSharpCustomAction generalCSharpCustomAction:
                    Execute(generalCSharpCustomAction, customAction, isRunAsJob, cancellationToken, isAdHoc);
                    break;
                case SqlCustomAction sqlCustomAction:
                    Execute(sqlCustomAction, customAction, isRunAsJob, cancellationToken, isAdHoc);
                    break;
            }

            // Calculate Next Run based on schedule json
            var schedule = Schedule.FromJson(customAction.ScheduleJSON);
            // After each run, NextRun is recomputed from the stored schedule and saved straight
            // away.
            if (schedule != null)
            {
                customAction.NextRun = ScheduleHelper.CalculateNextRun(schedule);
                MasterEntities.SaveChanges();
            }

            // Remove NextRun if there is no schedule json
            if (schedule is null && customAction.NextRun != null)
            {
                Logger.Info("NextRun has been removed for Custom Action {Name} {ID} because it has no schedule", customAction.Name, customAction.ID);
                customAction.NextRun = null;
                MasterEntities.SaveChanges();
            }


            // This runs last, so the action's own job status and NextRun are saved before the
            // follow-on check reloads it.
            TriggerNextCustomActionIfApplicable(customAction.ID, cancellationToken);
        }

        private void Execute<T>(
            T runnable,
            EFCustomAction customAction,
            bool isRunAsJob,
            CancellationToken cancellationToken,
            bool isAdHoc = false)
            where T : IRunnable
        {
            // Only C# runnables get an API factory, built from the user's relative files path. The
            // using declaration disposes it when the run ends and does nothing when it is null.
            using var customActionApiFactory = runnable is GeneralCSharpCustomAction
                ? new CustomActionApiFactory(Master, GetFilesRelativePath(Master.User.ID, customAction.ID), isAdHoc)
                : null;

            // A null factory converts to an empty Maybe. Only the C# branch reads it, and for C#
            // runnables it is always present.
            var executionEngine = CreateEngine(runnable, customActionApiFactory);
            executionEngine.RunAsJob(customAction, MasterEntities, runnable, cancellationToken, isRunAsJob);
        }

        private ICodeExecutionEngine<T> CreateEngine<T>(
            T runnable,
            Maybe<ICustomActionApiFactory> customActionApiFactory)
            where T : IRunnable
        {
            // Both engines receive a callback that sets the CustomActionRan build flag on all
            // databases. Any other runnable type throws.
            return runnable switch
            {
                GeneralCSharpCustomAction _ => (ICodeExecutionEngine<T>)new CSharpExecutionEngine<GeneralCSharpCustomAction>(
                    MasterSqlConnectionFactory,
                    () => DatabaseBuildFlagManager.SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.CustomActionRan),
                    customActionApiFactory.GetValueOrThrow(),
                    EnableCSharpCustomActionDebugInfo
                ),
                SqlCustomAction _ => (ICodeExecutionEngine<T>)new SqlExecutionEngine(
                    CoreDatabasePlaceholderResolver,
                    SystemSettings,
                    MasterSqlConnectionFactory,
                    false,
                    () => DatabaseBuildFlagManager.SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.CustomActionRan)
                ),
                _ => throw new InvalidOperationException($"runnable is of unknown type: '{runnable?.GetType().Name}'."),
            };
        }

        private void TriggerNextCustomActionIfApplicable(int id, CancellationToken cancellationToken)
        {
            // Reloads the action to read the status the run left behind. Only a Complete or Failed
            // run fires its trigger.
            var customAction = GetEntityByID(id);
            var schedule = Schedule.FromJson(customAction.ScheduleJSON);
            var completedOrFailed = customAction.JobStatus is
                    MasterConstants.CustomActionJobStatuses.Complete or
                    MasterConstants.CustomActionJobStatuses.Failed;
            var hasTrigger = schedule?.Trigger != null && completedOrFailed;
            if (hasTrigger)
            {
                // The follow-on action is started only if its status is Complete, Failed or
                // Canceled; any other status leaves it alone.
                var triggeredCustomActionEntity = GetEntityByID(schedule.Trigger.Value);
                var alreadyRan = triggeredCustomActionEntity.JobStatus is
                        MasterConstants.CustomActionJobStatuses.Complete or
                        MasterConstants.CustomActionJobStatuses.Failed or
                        MasterConstants.CustomActionJobStatuses.Canceled;
                if (alreadyRan)
                {
                    LogStart(schedule.Trigger.Value, CustomActionTrigger.OtherCustomAction);
                    // The follow-on runs synchronously through RunAsJob, which can fire its own
                    // trigger in turn. The chain stops when a schedule has no trigger or the next
                    // action's status does not allow a start.
                    RunAsJob(schedule.Trigger.Value, cancellationToken);
                }
            }
        }

        private IRunnable CreateRunnableFromEntity(EFCustomAction customAction, IDictionary<string, object> resolvedParameters)
        {
            // CSharp and JsonSync both become a GeneralCSharpCustomAction using code from
            // CustomActionCodeRepository. SQL uses the entity's Code column directly, and any
            // other language throws.
            switch (customAction.Language)
            {
                case MasterConstants.CustomActionLanguageTypes.CSharp:
                case MasterConstants.CustomActionLanguageTypes.JsonSync:
                    string code;
                    try
                    {
                        code = CustomActionCodeRepository.GetCode(customAction);
                    }
                    catch (Exception)
                    {
                        // Marks the action failed while keeping its JobID, then rethrows the
                        // original exception.
                        SetToFailed(customAction.ID, "Failed to fetch code for custom action " + customAction.Name, true);
                        throw;
                    }
                    return GeneralCSharpCustomAction.FromCustomAction(
                        customAction.ID,
                        MasterEntities.EFParameters,
                        ParameterContext,
                        resolvedParameters,
                        code
                    );
                case MasterConstants.CustomActionLanguageTypes.SQL:
                    return SqlCustomAction.FromCustomAction(customAction.Code, resolvedParameters);
                default:
                    throw new NotImplementedException($"Unknown custom action language '{customAction.Language}'.");
            }
        }

        private ParameterBindingProvider CreateParameterBindingProvider(int id, Dictionary<string, string> userParameterValues, IQueryDataProvider dataProvider)
        {
            // Gathers what binding needs: the action's parameters, the current time for the user,
            // and the files folder, which GetFilesAbsolutePath creates if it is missing.
            var parameters = Master.Parameters.GetAllForCustomActionInternal(id);
            var systemNow = Master.DateTimeNowForCurrentUser();
            var filesAbsolutePath = GetFilesAbsolutePath(id);

            return new ParameterBindingProvider(Master.User.ID, Master.User.Username, parameters, systemNow,
                userParameterValues, filesAbsolutePath, dataProvider);
        }

        private void InvokeTimedAction(IJobInfo customAction, Action action)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                action.Invoke();
            }
            finally
            {
                // "F" with the invariant culture gives two decimals and a dot, so 12.3456 seconds
                // logs as "12.35". When a JobID is set, "JOB <id> " is prefixed.
                var duration = stopWatch.Elapsed.TotalSeconds.ToString("F", CultureInfo.InvariantCulture);
                Logger.Info("{customAction.job.id} EXECUTION TIME {duration} s",
                    string.IsNullOrWhiteSpace(customAction.JobID) ? string.Empty : $"JOB {customAction.JobID} ", duration);
            }
        }

        /// <summary>
        /// Calls base validation, then also checks for unique names.
        /// </summary>
        /// <param name="model"></param>
        /// <exception cref="NotValidException"></exception>
        private void Validate(CustomAction model)
        {
            // Starts from the base-class messages and adds to them, so every problem is reported
            // together in one exception.
            var messages = ValidateModel(model);

            // The name must be unique ignoring case. Leaving out the model's own ID lets an update
            // keep its current name.
            var exists = MasterEntities.EFCustomActions
                .Where(i => i.ID != model.ID)
                .Any(i => i.Name.ToLower() == model.Name.ToLower());
            if (exists)
            {
                messages.Add(new Message("Name", nameof(MultiLingual.LanguageResources.Language.NOT_UNIQUE)));
            }

            // The language must equal one of the CustomActionLanguageTypes constant values,
            // ignoring case.
            if (typeof(MasterConstants.CustomActionLanguageTypes).AsDictionary().All(lt
                    => !string.Equals(lt.Value.ToString(), model.Language, StringComparison.OrdinalIgnoreCase)))
            {
                messages.Add(new Message("Language", nameof(MultiLingual.LanguageResources.Language.INVALID_VALUE)));
            }

            // The type must equal one of the CustomActionTypes constant values, ignoring case.
            if (typeof(MasterConstants.CustomActionTypes).AsDictionary().All(t
                    => !string.Equals(t.Value.ToString(), model.Type, StringComparison.OrdinalIgnoreCase)))
            {
                messages.Add(new Message("Type", nameof(MultiLingual.LanguageResources.Language.INVALID_VALUE)));
            }

            messages.AddRange(GetValidationMessagesForSchedule(model));

            if (messages.Any())
            {
                throw new NotValidException(new Report("CustomAction", model.Name, messages));
            }
        }

        private IEnumerable<Message> GetValidationMessagesForSchedule(CustomAction model)
        {
            var messages = new List<Message>();

            // Only a Type that exactly equals the Scheduled constant is checked. A schedule that
            // parses to null produces no message.
            if (model.Type != MasterConstants.CustomActionTypes.Scheduled)
            {
                return messages;
            }

            var schedule = Schedule.FromJson(model.ScheduleJSON);
            if (schedule is null)
            {
                return messages;
            }

            // The candidate schedule is tested against every action's id and parsed schedule.
            // These are fetched through GetAll, so validating a scheduled action needs the
            // Administration_Solutions permission.
            var hasInfiniteLoop = schedule.DoesTriggerInfiniteLoop(
                model.ID,
                GetAll().Select(
                    customAction => (customAction.ID, Schedule: Schedule.FromJson(customAction.ScheduleJSON))
                )
                .ToList()
            );

            if (hasInfiniteLoop)
            {
                messages.Add(new Message("ScheduleJSON", nameof(MultiLingual.LanguageResources.Language.SCHEDULE_CONTAINS_A_LOOP)));
            }

            return messages;
        }

        private bool IsCustomActionCSharpRestricted(CustomAction customActionModel)
        {
            // The restriction applies only in cloud organisations with the C# access flag off, and
            // then only to CSharp or JsonSync. A cloud organisation with the flag off gets true
            // for CSharp and false for SQL; when IsCloud is false, the result is always false.
            var restricted = !FeatureFlagRepository.Feature_EnableCustomActionCSharpAccess && Organisation.IsCloud;

            if (restricted)
            {
                var customActionIsCSharp = customActionModel.Language is MasterConstants.CustomActionLanguageTypes.CSharp or MasterConstants.CustomActionLanguageTypes.JsonSync;

                restricted = customActionIsCSharp;
            }

            return restricted;
        }
    }
}
