/*
 * Logs ETL feature details for every designed database in the organisation. Log loads sources,
 * items, sync scripts, custom actions and sync script logs once and hands them to a
 * DatabaseETLFeaturesLogger shared by all databases, together with callbacks for the AB swap
 * setting and the rebates-source check. Each database's latest project is repaired and validated
 * first, and only a valid design is logged. A failure in one database is logged and the loop moves
 * on to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using static Dorlavex.Database.Constants;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Loggers.CustomActions;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.SyncSources;
using Dorlavex.Sync.CrossRuntime.WebApi;
using NLog;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Item;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures;

public class OrganisationLogger : IOrganisationLogger
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public OrganisationLogger(IOrganisationDatabases organisationDatabases,
        IDatabaseRepository databaseRepository,
        ISourceContext sourceContext,
        IItemContext itemContext,
        ISyncScriptContext syncScriptContext,
        ICustomActionRepository customActionContext,
        IVersionContext versionContext,
        IDatabaseSettingsContext databaseSettingsContext,
        ISyncScriptLogContext syncScriptLogContext,
        IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
        ISyncItemRepository syncItemRepository,
        ICustomPeriodRepository customPeriodRepository,
        IRebatesProjectContext rebatesProjectContext,
        ICalendarContext calendarContext,
        ISyncSourceRepository syncSourceRepository)
    {
        // Stores the injected dependencies; nothing is queried until Log is called.
        OrganisationDatabases = organisationDatabases;
        DatabaseRepository = databaseRepository;
        SourceContext = sourceContext;
        ItemContext = itemContext;
        SyncScriptContext = syncScriptContext;
        CustomActionContext = customActionContext;
        VersionContext = versionContext;
        DatabaseSettingsContext = databaseSettingsContext;
        SyncScriptLogContext = syncScriptLogContext;
        SyncSqlConnectionFactory = syncSqlConnectionFactory;
        SyncItemRepository = syncItemRepository;
        CustomPeriodRepository = customPeriodRepository;
        RebatesProjectContext = rebatesProjectContext;
        CalendarContext = calendarContext;
        SyncSourceRepository = syncSourceRepository;
    }

    ICustomActionRepository CustomActionContext { get; }
    ICustomPeriodRepository CustomPeriodRepository { get; }
    IDatabaseRepository DatabaseRepository { get; }
    IDatabaseSettingsContext DatabaseSettingsContext { get; }
    IItemContext ItemContext { get; }
    IOrganisationDatabases OrganisationDatabases { get; }
    public IRebatesProjectContext RebatesProjectContext { get; set; }
    ICalendarContext CalendarContext { get; }
    ISourceContext SourceContext { get; }
    ISyncItemRepository SyncItemRepository { get; }
    ISyncScriptContext SyncScriptContext { get; }
    ISyncScriptLogContext SyncScriptLogContext { get; }
    IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
    IVersionContext VersionContext { get; }
    ISyncSourceRepository SyncSourceRepository { get; }

    public void Log()
    {
        var databases = DatabaseRepository.GetAll(true);

        // Each listing is materialized into a list, so the shared logger can enumerate it
        // repeatedly without querying again.
        var sources = SourceContext.GetAll().ToList()!;
        var items = ItemContext.GetAll().ToList()!;
        var syncScripts = SyncScriptContext.GetAll().ToList()!;
        var customActions = CustomActionContext.GetAll().ToList()!;
        var syncScriptLogs = SyncScriptLogContext.GetAll().ToList()!;

        // The two method groups are passed as callbacks, so the settings and rebates lookups are
        // made per database when the logger calls them.
        var databaseETLFeaturesLogger = new DatabaseETLFeaturesLogger(
            sources,
            items,
            syncScripts,
            customActions,
            syncScriptLogs,
            GetABSwapValue,
            GetIsRebatesSource,
            SyncSqlConnectionFactory,
            OrganisationDatabases);

        // One validator instance serves every database in the loop.
        var validator = new ProjectValidator(
            SyncItemRepository,
            CustomPeriodRepository,
            CalendarContext,
            SyncSourceRepository)
        {
            DefaultIndexingType = SummaryType.NORMAL
        };

        // The try covers each database on its own, so an exception in one is logged as an error
        // and the remaining databases are still processed.
        foreach (var database in databases.Where(d => d.IsDesigned))
            try
            {
                // Only the latest project version of the database is repaired, checked and logged.
                var project = VersionContext.GetLatestProjectByDatabaseID(database.ID);

                // Repair any stray issues within the project before validation and logging.
                validator.Repair(project, database.IsFinance);

                // A project that still fails design validation after repair is only noted at Info
                // level, not reported as an error.
                if (validator.Validate(project).IsValidDesign)
                    databaseETLFeaturesLogger.Log(database, project);
                else
                    Logger.Info("Skipping log for database {database.id} because project is invalid.", database.ID);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
    }

    bool GetABSwapValue(int databaseID)
    {
        // Reads the per-database UseABSwapMethod setting; a missing setting means false.
        var setting = DatabaseSettingsContext.GetByDatabaseAndNameOrNone(databaseID, "UseABSwapMethod");
        // The value is compared with "True" ignoring case, so "TRUE" or "true" give true, while
        // "1" or "yes" give false.
        return setting.Select(s => s.Value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase))
            .GetValueOrDefault(false);
    }

    bool GetIsRebatesSource(int databaseID)
    {
        // Delegates to the rebates project context for this database's rebates-source status.
        return RebatesProjectContext.GetProjectExistsForSourceDatabase(databaseID);
    }
}
