/*
 * Records administrative changes as audit rows and lets administrators page through them. Each
 * public Log/Add method fixes a type and action string and hands the details to the private
 * AddAuditLog overloads. Those overloads drop entries whose old and new values match, fill in the
 * administrator from the given requestor or the injected one, stamp the UTC moment and add an
 * EFLogAudit to the entity set. Only LogEmailChangedAndPersist calls SaveChanges, so every other
 * writer relies on its caller to save. Update<TValue> sets a property through a cached expression
 * and audits the change only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using Dorlavex.Master.Attributes;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Shared.Extensions;
using Shared.Helpers;
using Dashboard = Dorlavex.Master.Entities.Dashboard;
using Favourite = Dorlavex.Master.Entities.Favourite;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// One instance serves both the internal and the public log-audit interface, so writes made
    /// through either land in the same MasterEntities set.
    /// </summary>
    public class LogAuditContext : EntityContext<LogAudit, EFLogAudit>, IInternalLogAuditContext, ILogAuditContext
    {
        /// <summary>
        /// Limit passed to Truncate for the "ID - Name" labels built by the dashboard and favourite
        /// update helpers; other writers store their database name without it.
        /// </summary>
        private const int MAX_DATABASE_NAME_VALUE_LENGTH = 50;

        /// <summary>
        /// masterEntities goes to the base and is also kept here, so the audit set and SaveChanges
        /// can be reached directly.
        /// </summary>
        public LogAuditContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor, IDateTimeProvider dateTimeProvider, IExpressionCache expressionCache) : base(masterEntities)
        {
            MasterEntities = masterEntities;
            AuthorisationRequestor = authorisationRequestor;
            DateTimeProvider = dateTimeProvider;
            ExpressionCache = expressionCache;
        }

        private IMasterEntities MasterEntities { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        private IExpressionCache ExpressionCache { get; }

        public PageResponse<LogAudit> GetAll(PageRequest pageRequest, string search = null, string username = null)
        {
            // The permission check runs before any query is built.
            AuthorisationRequestor.Authorise("Administration_LogsAudit");

            // Newest entries first; the paging below keeps this order.
            IQueryable<EFLogAudit> entitiesQuery = MasterEntities.EFLogAudits
                                                                 .OrderByDescending(l => l.Moment);

            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.Trim().ToLower();

                // A search is only treated as an audit ID: "42" matches the row with ID 42, while
                // text such as "abc" gives an empty result instead of a text search.
                if (int.TryParse(search, out var searchInt))
                {
                    entitiesQuery = entitiesQuery.Where(e => e.ID == searchInt);
                }
                else
                {
                    // This in-memory empty sequence replaces the database query, so the username
                    // filter and paging below run over nothing and the total count is 0.
                    entitiesQuery = Enumerable.Empty<EFLogAudit>().AsQueryable();
                }
            }

            if (!string.IsNullOrWhiteSpace(username))
            {
                // Both sides are trimmed and lower-cased, so " Alice " matches a stored "alice". A
                // row matches whether that person made the change (Administrator) or was its
                // subject (Username).
                username = username.Trim().ToLower();
                entitiesQuery = entitiesQuery.Where(e => e.Administrator.Trim().ToLower().Equals(username) || e.Username.Trim().ToLower().Equals(username));
            }

            // Yields the requested page plus the count of the whole filtered query before paging.
            var (entitiesToReturn, totalCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entitiesQuery, pageRequest);

            return new PageResponse<LogAudit>(CreateModelsFromEntities(entitiesToReturn), totalCount);
        }

        public LogAudit GetByID(int id)
        {
            // Reading a single entry needs superuser rights, which is stricter than the permission
            // GetAll checks.
            AuthorisationRequestor.AuthoriseSuperuser();

            var entity = GetEntityByID(id);

            return CreateModelFromEntity(entity);
        }

        public IEnumerable<string> UniqueUsernamesAndAdministrators()
        {
            var entitiesQuery = MasterEntities.EFLogAudits;

            // Rows written by AddAuditLog always have an Administrator, but their Username is null
            // when no changed user was given, so null can appear in this list.
            var uniqueUsernames = entitiesQuery.Select(l => l.Username).Distinct();
            var uniqueAdminNames = entitiesQuery.Select(l => l.Administrator).Distinct();

            // Union also removes duplicates across the two lists, so a name that appears both as
            // administrator and as user is returned once.
            return uniqueUsernames.Union(uniqueAdminNames);
        }

        /// <summary>
        /// This entry names the database by its Name, while the removed and restriction entries use
        /// DisplayName.
        /// </summary>
        public void AddUserDatabaseAddedLog(EFUser changedUser, Models.Database database, IAuthorisationRequestor userMakingChange)
        {
            const string TYPE = "USER DATABASE";
            const string ACTION = "ADDED";

            AddAuditLog(TYPE,
                        ACTION,
                        changedUser,
                        database.Name,
                        userMakingChange: userMakingChange);
        }

        public void AddUserDatabaseRemovedLog(EFUser changedUser, EFDatabase database, IAuthorisationRequestor userMakingChange)
        {
            const string TYPE = "USER DATABASE";
            const string ACTION = "REMOVED";

            AddAuditLog(TYPE,
                        ACTION,
                        changedUser,
                        database.DisplayName,
                        userMakingChange: userMakingChange);
        }

        /// <summary>
        /// Logged under the field "Restriction". Equal old and new restriction strings produce no
        /// entry.
        /// </summary>
        public void AddUserDatabaseRestrictionUpdatedLog(EFUser changedUser, EFDatabase database, string existingRestriction, string newRestriction, IAuthorisationRequestor userMakingChange)
        {
            const string TYPE = "USER DATABASE";
            const string ACTION = "UPDATED";

            AddAuditLog(TYPE,
                        ACTION,
                        changedUser,
                        database.DisplayName,
                        "Restriction",
                        existingRestriction,
                        newRestriction,
                        userMakingChange);
        }

        /// <summary>
        /// Custom actions have no changed user, and a null database leaves DatabaseName null. A
        /// count of 3 is stored as ValueTo "Rows Affected: 3". Without a count no values are
        /// passed, so the no-change check is skipped and the entry is always added.
        /// </summary>
        public void LogCustomActionRan(string customActionName, EFDatabase database, int? rowsAffected = null)
        {
            if (rowsAffected.HasValue)
            {
                AddAuditLog("CUSTOM ACTION",
                            customActionName,
                            databaseName: database?.DisplayName,
                            newValue: $"Rows Affected: {rowsAffected.Value}");
            }
            else
            {
                AddAuditLog("CUSTOM ACTION",
                            customActionName,
                            databaseName: database?.DisplayName);
            }
        }

        public void LogEmailChanged(IUserIdentifier changedUser, string oldEmail, string newEmail)
        {
            AddAuditLog("USER",
                        "UPDATED",
                        changedUser,
                        field: "Email",
                        oldValue: oldEmail,
                        newValue: newEmail);
        }

        /// <summary>
        /// Unlike the other writers, this one commits at once. SaveChanges also saves any other
        /// changes pending on MasterEntities.
        /// </summary>
        public void LogEmailChangedAndPersist(IUserIdentifier changedUser, string oldEmail, string newEmail)
        {
            LogEmailChanged(changedUser, oldEmail, newEmail);
            MasterEntities.SaveChanges();
        }

        public void LogDashboardDeleted(IAuthorisationRequestor user, Dashboard dashboard)
        {
            // The dashboard's owner is recorded as the changed user, and the dashboard name goes
            // into DatabaseName.
            AddAuditLog("DASHBOARD", "DELETED", dashboard.Owner, dashboard.Name, userMakingChange: user);
        }

        public void LogDatabaseDelete(IAuthorisationRequestor user, EFDatabase database)
        {
            AddAuditLog("DATABASE", "DELETED", databaseName: database.DisplayName, userMakingChange: user);
        }

        public void LogFavouriteDeleted(IAuthorisationRequestor user, Favourite favourite)
        {
            AddAuditLog("FAVOURITE", "DELETED", favourite.Owner, favourite.Name, userMakingChange: user);
        }

        /// <summary>
        /// With no userMakingChange, AddAuditLog records the injected requestor as the
        /// administrator.
        /// </summary>
        public void LogForceSignOut(IUserIdentifier userSignedOut, IAuthorisationRequestor userMakingChange = null)
        {
            AddAuditLog("USER",
                        "LOGGED OUT",
                        userSignedOut,
                        field: "Session",
                        userMakingChange: userMakingChange);
        }

        /// <summary>
        /// No old or new value is passed, so the entry records only that the password changed.
        /// </summary>
        public void LogPasswordChange(EFUser changedUser, IAuthorisationRequestor userMakingChange = null)
        {
            AddAuditLog("USER",
                        "UPDATED",
                        changedUser,
                        field: "Password",
                        userMakingChange: userMakingChange);
        }

        /// <summary>
        /// The source's name is stored in the DatabaseName column.
        /// </summary>
        public void LogSyncSourceCreated(IAuthorisationRequestor user, Sync.Entities.EFSource source)
        {
            AddAuditLog("SYNC SOURCE", "CREATED", databaseName: source.Name, userMakingChange: user);
        }

        public void LogSyncSourceDeleted(IAuthorisationRequestor user, Sync.Entities.EFSource source)
        {
            AddAuditLog("SYNC SOURCE", "DELETED", databaseName: source.Name, userMakingChange: user);
        }

        public void LogUserCreated(EFUser user)
        {
            AddAuditLog("USER", "CREATED", user);
        }

        public void LogUserDeleted(EFUser user)
        {
            AddAuditLog("USER", "DELETED", user);
        }

        public void LogUserFieldUpdated(EFUser user, string fieldName, string oldValue, string newValue)
        {
            AddAuditLog("USER",
                        "UPDATED",
                        user,
                        field: fieldName,
                        oldValue: oldValue,
                        newValue: newValue);
        }

        /// <summary>
        /// Builds the label as "ID - Name"; for example, dashboard 7 named "Sales" gives "7 -
        /// Sales", which the helper then passes through Truncate.
        /// </summary>
        public void LogDashboardUpdate(Dashboard dashboard,
                                       string fieldName,
                                       string oldValue = null,
                                       string newValue = null,
                                       IAuthorisationRequestor userMakingChange = null)
        {
            LogDashboardUpdate("DASHBOARD",
                               $"{dashboard.ID} - {dashboard.Name}",
                               userMakingChange,
                               dashboard.Owner,
                               fieldName,
                               oldValue,
                               newValue);
        }

        public void LogExternalIDExpiresOnUpdated(Dashboard dashboard,
                                                  DateTime? oldValue = null,
                                                  DateTime? newValue = null,
                                                  IAuthorisationRequestor userMakingChange = null)
        {
            LogExternalIDExpiresOnUpdated("DASHBOARD",
                                          $"{dashboard.ID} - {dashboard.Name}",
                                          userMakingChange,
                                          dashboard.Owner,
                                          oldValue,
                                          newValue);
        }

        /// <summary>
        /// Favourite external-ID changes reuse the dashboard update helper, with type "FAVOURITE"
        /// and field "ExternalID".
        /// </summary>
        public void LogExternalIDUpdated(Favourite favourite,
                                         string oldValue = null,
                                         string newValue = null,
                                         IAuthorisationRequestor userMakingChange = null)
        {
            LogDashboardUpdate("FAVOURITE",
                               $"{favourite.ID} - {favourite.Name}",
                               userMakingChange,
                               favourite.Owner,
                               "ExternalID",
                               oldValue,
                               newValue);
        }

        public void LogExternalIDExpiresOnUpdated(Favourite favourite,
                                                  DateTime? oldValue = null,
                                                  DateTime? newValue = null,
                                                  IAuthorisationRequestor userMakingChange = null)
        {
            LogExternalIDExpiresOnUpdated("FAVOURITE",
                                          $"{favourite.ID} - {favourite.Name}",
                                          userMakingChange,
                                          favourite.Owner,
                                          oldValue,
                                          newValue);
        }

        /// <summary>
        /// The subscription's user is recorded as the changed user, and its ID as text goes into
        /// DatabaseName.
        /// </summary>
        public void LogSubscriptionDeleted(IAuthorisationRequestor user, EFSubscribe subscribe, MasterConstants.SubscriptionType subscriptionType)
        {
            var type = getSubscriptionType(subscriptionType);

            AddAuditLog(type,
                        "DELETED",
                        subscribe.User,
                        subscribe.ID.ToString(),
                        userMakingChange: user);
        }

        public void LogSubscriptionCreated(IAuthorisationRequestor user, EFSubscribe subscribe, MasterConstants.SubscriptionType subscriptionType)
        {
            var type = getSubscriptionType(subscriptionType);

            AddAuditLog(type,
                        "CREATED",
                        subscribe.User,
                        subscribe.ID.ToString(),
                        userMakingChange: user);
        }

        /// <summary>
        /// The schedules become the old and new values under fieldChanged; identical schedule
        /// strings produce no entry.
        /// </summary>
        public void LogSubscriptionUpdated(IAuthorisationRequestor user, EFSubscribe subscribe, string fieldChanged, string existingSchedule, string newSchedule, MasterConstants.SubscriptionType subscriptionType)
        {
            var type = getSubscriptionType(subscriptionType);

            AddAuditLog(type,
                        "UPDATED",
                        subscribe.User,
                        subscribe.ID.ToString(),
                        fieldChanged,
                        existingSchedule,
                        newSchedule,
                        user);
        }

        /// <summary>
        /// Sets a property that the caller names by an expression such as () =&gt; x.Prop, and
        /// audits the change in a single call. The caller's new value, optional database and user
        /// names, and an optional formatter for how values appear in the log are passed through.
        /// </summary>
        [SuppressMessage("ReSharper", "InvertIf")]
        public void Update<TValue>(
            System.Linq.Expressions.Expression<Func<TValue>> propertyExpression,
            TValue newValue,
            string databaseName = null,
            string changedUserName = null,
            Func<TValue, string> formatter = null)
        {
            // Without a formatter, a null value stays null rather than becoming text. This matters
            // because AddAuditLog treats a null pair as "no values".
            string Format(TValue value)
            {
                return formatter is null
                           ? value?.ToString()
                           : formatter.Invoke(value);
            }

            // The cache returns an accessor for the member plus metadata from this lambda. The log
            // type is the AuditLogTypeAttribute value on the member's reflected type, falling back
            // to the type name, and Name is the member name. For example, Settings.Timeout with no
            // attribute gives ("Settings", "Timeout").
            var (logMetaData, property) = ExpressionCache.GetPropertyWithMetadata(
                propertyExpression,
                body =>
                {
                    var type = body.Member.ReflectedType;
                    var name = body.Member.Name;
                    return new LogMetadata(type.GetCustomAttribute<AuditLogTypeAttribute>()?.Value ?? type.Name, name);
                });

            var existing = property.Get();

            // Equal values, judged by the default comparer for TValue, leave the property
            // untouched and write nothing.
            if (EqualityComparer<TValue>.Default.Equals(existing, newValue))
            {
                return;
            }

            // The property is set before logging, so if the formatter turns both values into the
            // same string, AddAuditLog drops the entry but the property has still changed. The
            // administrator is always the injected requestor here.
            property.Set(newValue);
            AddAuditLog(logMetaData.LogType,
                        "UPDATED",
                        changedUserName,
                        databaseName,
                        logMetaData.Name,
                        Format(existing),
                        Format(newValue),
                        AuthorisationRequestor);
        }

        /// <summary>
        /// Reduces the changed user to its Username; a null user gives a null Username column.
        /// </summary>
        private void AddAuditLog(string changeType, string changeAction,  IUserIdentifier changedUser = null, string databaseName = null, string field = null, string oldValue = null, string newValue = null, IAuthorisationRequestor userMakingChange = null)
        {
            AddAuditLog(changeType, changeAction, changedUser?.Username, databaseName, field, oldValue, newValue, userMakingChange);
        }

        private void AddAuditLog(string changeType, string changeAction, string changedUserName, string databaseName, string field, string oldValue, string newValue, IAuthorisationRequestor userMakingChange)
        {
            // An entry with values is dropped when old equals new, using case-sensitive string ==.
            // An entry with no values always passes. For example, "a"→"a" is dropped, null→"a" is
            // kept and null→null is kept.
            if (oldValue != null || newValue != null)
            {
                if (oldValue == newValue)
                {
                    return;
                }
            }

            // Falls back to the injected requestor; a requestor whose Username is null is recorded
            // as "anonymous-user", so Administrator is never null.
            userMakingChange ??= AuthorisationRequestor;
            var administratorName = userMakingChange.Username ?? "anonymous-user";

            // Moment comes from the injected provider in UTC, which lets tests control the time.
            var auditLogToAdd = new EFLogAudit
                {
                    Moment = DateTimeProvider.GetDateTimeUtcNow(),
                    Administrator = administratorName,
                    Username = changedUserName,
                    Type = changeType,
                    Action = changeAction,
                    DatabaseName = databaseName,
                    Field = field,
                    ValueFrom = oldValue,
                    ValueTo = newValue
                };

            // Only adds the entry to the set; it is stored when the caller calls SaveChanges.
            MasterEntities.EFLogAudits.Add(auditLogToAdd);
        }

        private void LogDashboardUpdate(string changeType,
                                        string databaseName,
                                        IAuthorisationRequestor userMakingChange,
                                        EFUser changedUser,
                                        string updatedField,
                                        string oldValue = null,
                                        string newValue = null)
        {
            // When both values are null nothing is logged, whereas AddAuditLog on its own would
            // write an entry with no values.
            if (oldValue is null && newValue is null)
            {
                return;
            }

            // The "ID - Name" label passes through Truncate with the 50-character limit before it
            // is stored as DatabaseName.
            AddAuditLog(changeType,
                        "UPDATED",
                        changedUser,
                        databaseName.Truncate(MAX_DATABASE_NAME_VALUE_LENGTH, false),
                        updatedField,
                        oldValue,
                        newValue,
                        userMakingChange);
        }

        private string getSubscriptionType(MasterConstants.SubscriptionType subscriptionType)
        {
            // Any value other than Dashboard is labelled as a favourite subscription.
            return subscriptionType == MasterConstants.SubscriptionType.Dashboard ? "DASHBOARD SUBSCRIPTION" : "FAVOURITE SUBSCRIPTION";
        }

        private void LogExternalIDExpiresOnUpdated(string changeType,
                                                   string databaseName,
                                                   IAuthorisationRequestor userMakingChange,
                                                   EFUser changedUser,
                                                   DateTime? oldValue = null,
                                                   DateTime? newValue = null)
        {
            // Both dates absent means nothing is logged. Setting an expiry where none existed logs
            // null → the new date.
            if (oldValue is null && newValue is null)
            {
                return;
            }

            // Dates are stored as ISO 8601 strings, so the string comparison in AddAuditLog drops
            // an update when both dates format the same.
            AddAuditLog(changeType,
                        "UPDATED",
                        changedUser,
                        databaseName.Truncate(MAX_DATABASE_NAME_VALUE_LENGTH, false),
                        "ExternalIDExpiresOn",
                        oldValue?.ToIso8601DateTimeString(),
                        newValue?.ToIso8601DateTimeString(),
                        userMakingChange);
        }

        /// <summary>
        /// The log type and field name that the expression cache returns alongside the property
        /// accessor.
        /// </summary>
        private record struct LogMetadata(string LogType, string Name);
    }
}
