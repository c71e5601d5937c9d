/*
 * Resynchronises the defined periods of every database that uses one custom period type. Handle
 * looks up the type's name and asks the GetDatabasesThatRequireSyncing query which databases need
 * work, getting back a map from database id to that database's period type id. It then loads the
 * type's custom periods once, keyed by name, and walks each database's defined periods. Each
 * period is rebuilt by the SynchroniseDefinedPeriodForCustomPeriod query and written back through
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.CustomPeriodTypes;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Shared.CQS;
using CustomPeriod = Dorlavex.Master.Models.CustomPeriod;
using DefinedPeriod = Dorlavex.Master.Models.DefinedPeriod;

namespace Dorlavex.Models.DefinedPeriods;

public class DefinedPeriodsSynchroniser : ICommandHandler<DefinedPeriodsSynchroniserCommand>
{
    public DefinedPeriodsSynchroniser(IDatabaseRepository databaseRepository, ICustomPeriodContext customPeriodContext, ICustomPeriodTypeContext customPeriodTypeContext, IDefinedPeriodContext definedPeriodContext, Func<Master.Models.Database, DatabaseMetadata> getDatabaseMetadataFunc)
    {
        DatabaseRepository = databaseRepository;
        CustomPeriodContext = customPeriodContext;
        CustomPeriodTypeContext = customPeriodTypeContext;
        DefinedPeriodContext = definedPeriodContext;
        GetDatabaseMetadata = getDatabaseMetadataFunc;
    }

    private IDatabaseRepository DatabaseRepository { get; }

    private ICustomPeriodContext CustomPeriodContext { get; }

    private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }

    private IDefinedPeriodContext DefinedPeriodContext { get; }

    private Func<Master.Models.Database, DatabaseMetadata> GetDatabaseMetadata { get; }

    public void Handle(DefinedPeriodsSynchroniserCommand command)
    {
        try
        {
            // The name is needed before the database query runs, since that query takes it
            // alongside the type id. If GetByID returns null, this dereference throws and the
            // catch below logs it.
            var customPeriodName = CustomPeriodTypeContext.GetByID(command.CustomPeriodType).Name;

            var databasesToSync = GetDatabasesThatRequireSyncing(command.CustomPeriodType, customPeriodName);

            // Loaded once and shared by every database in the loop, rather than reloaded per
            // database.
            var customPeriodMoments = GetMomentsForCustomPeriodType(command.CustomPeriodType);

            foreach (var dbToSync in databasesToSync)
                SynchroniseDatabaseDefinedPeriodsForCustomPeriodType(dbToSync.Key, dbToSync.Value, customPeriodMoments);
        }
        catch (Exception e)
        {
            // Every failure ends here and is only logged. Updates made before the failure are not
            // undone by this method.
            NLogger.Error(e);
        }
    }

    private IDictionary<int, int> GetDatabasesThatRequireSyncing(int customPeriodType, string customPeriodName)
    {
        return new GetDatabasesThatRequireSyncing().Handle(new GetDatabasesThatRequireSyncingQuery
        {
            CustomPeriodName = customPeriodName,
            CustomPeriodType = customPeriodType,
            Databases = DatabaseRepository.GetAll(true),
            GetDatabaseMetadata = GetDatabaseMetadata
        });
    }

    private IReadOnlyDictionary<string, CustomPeriod> GetMomentsForCustomPeriodType(int customPeriodType)
    {
        // Keys are custom period names. Two periods with the same name make ToDictionary throw an
        // ArgumentException, which aborts the whole sync before any database is touched.
        return CustomPeriodContext.GetAllForPeriodType(customPeriodType).ToDictionary(customPeriod => customPeriod.Name);
    }

    private void SynchroniseDatabaseDefinedPeriodsForCustomPeriodType(int databaseId, int periodTypeId, IReadOnlyDictionary<string, CustomPeriod> customPeriods)
    {
        // The key of the sync map is the database id and its value is the period type id.
        foreach (var dbPeriodToSync in DefinedPeriodContext.FindAllDefinedPeriodsForDatabaseAndPeriodType(databaseId, periodTypeId)) SynchroniseDefinedPeriodForCustomPeriod(dbPeriodToSync, customPeriods);
    }

    private void SynchroniseDefinedPeriodForCustomPeriod(DefinedPeriod periodToSync, IReadOnlyDictionary<string, CustomPeriod> customPeriods)
    {
        var synchronisedPeriod = new SynchroniseDefinedPeriodForCustomPeriod().Handle(new SynchroniseDefinedPeriodForCustomPeriodQuery
        {
            PeriodToSync = periodToSync,
            CustomPeriods = customPeriods
        });

        // Called for every period found, even if the rebuilt period matches the stored one.
        DefinedPeriodContext.Update(synchronisedPeriod);
    }

    private static readonly Logger NLogger = LogManager.GetCurrentClassLogger();
}
