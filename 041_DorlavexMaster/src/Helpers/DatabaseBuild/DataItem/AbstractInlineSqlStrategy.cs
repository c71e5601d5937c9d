/*
 * Works out, for each sync item usage, the sub-select that every project data item reads from,
 * after optionally copying the source into a temp table first (materialisation). CreateViews
 * quotes the sync database name and fully qualifies the item's source. It then calls
 * TryMaterialise once, and every data item of the usage gets the same result and a sub-select over
 * either the temp table or the source. Subclasses decide how to materialise by overriding
 * Materialise, and may use MaterialiseWithFilters, which creates an empty temp table and fills it
 * with one filtered insert. Exceptions thrown by Materialise become a failed result whose message
 * is logged as a warning per data item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Server.ItemData;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem;

public abstract class AbstractInlineSqlStrategy : DataItemViewStrategy
{
    /// <summary>
    /// Checked against the whole bracketed name, so the brackets, "#" and "build_" prefix all count
    /// toward it; longer names are shortened by GetTemporaryTableName.
    /// </summary>
    private const int MAX_TEMP_TABLE_NAME_LENGTH = 116;
    /// <summary>
    /// An always-false predicate, so the temp table gets the column shapes of the select list but
    /// no rows.
    /// </summary>
    private const string NO_RESULTS_WHERE_PREDICATE = "1 = 2";
    private const string LOGGING_TITLE = "Materialisation";

    /// <summary>
    /// Select list used when the temp table already holds converted, filtered columns, so they are
    /// read back unchanged.
    /// </summary>
    private static readonly List<string> s_selectStar = new List<string> { "*" };

    private readonly ISyncSchemaRepository _syncSchemaRepository;
    private readonly IBuildSchemaRepository _buildSchemaRepository;
    private readonly DatabaseBuildTrace _buildTrace;
    private readonly IBuildLogger _buildLogger;
    private readonly DatabaseBuildTimings _buildTimings;

    /// <summary>
    /// When false, TryMaterialise returns a failure without an error, so items read straight from
    /// the source and no warning is logged.
    /// </summary>
    private readonly bool _itemCanBeMaterialised;

    protected AbstractInlineSqlStrategy(
        ISyncSchemaRepository syncSchemaRepository,
        IBuildSchemaRepository buildSchemaRepository,
        DatabaseBuildTrace buildTrace,
        IBuildLogger buildLogger,
        DatabaseBuildTimings buildTimings,
        bool itemCanBeMaterialised)
    {
        _syncSchemaRepository = syncSchemaRepository;
        _buildSchemaRepository = buildSchemaRepository;
        _buildTrace = buildTrace;
        _buildLogger = buildLogger;
        _buildTimings = buildTimings;
        _itemCanBeMaterialised = itemCanBeMaterialised;
    }

    /// <summary>
    /// The stopwatch starts before materialisation and restarts after each item. The first item's
    /// logged time therefore includes materialisation, and each later item's time covers only its
    /// own loop body.
    /// </summary>
    public override void CreateViews(SyncItemUsage usage)
    {
        var stopWatch = Stopwatch.StartNew();

        var syncDbName = SyncSchemaRepository.ForceQuoted(_syncSchemaRepository.GetSyncDatabaseName());
        var syncItemTableName = SyncSchemaRepository.FullyQualifiedSource(usage.SyncItem.QueryTarget, syncDbName);
        var (materialisationResult, materialisationError) = TryMaterialise(syncItemTableName, syncDbName, usage);

        foreach (var projectDataItem in usage.ProjectDataItems)
        {
            projectDataItem.MaterialisationResult = materialisationResult;

            projectDataItem.SubSelect = GetSubSelect(projectDataItem, syncDbName, syncItemTableName, materialisationResult);

            if (materialisationError.HasValue)
            {
                // The "with filters" wording is true only for a usage with a single data item that
                // has a date filter or filter clauses.
                LogMaterialisationError(projectDataItem, CanMaterialiseWithFilters(usage), materialisationError.Value);
            }

            if (materialisationResult.WasSuccessful)
            {
                LogMaterialisationTimings(stopWatch, projectDataItem);
            }

            // UpdateBuildTrace only ORs a flag in, so repeating it per item gives the same outcome
            // as calling it once.
            UpdateBuildTrace(materialisationResult);
            stopWatch.Restart();
        }
    }

    private (MaterialisationResult, Maybe<string>) TryMaterialise(string syncItemTableName, string syncDbName, SyncItemUsage usage)
    {
        if (!_itemCanBeMaterialised)
        {
            return (MaterialisationResult.Failure, Maybe<string>.None);
        }

        // Result.Try turns any exception from the subclass into an error string instead of letting
        // it escape CreateViews.
        var result = Result.Try(() => Materialise(syncItemTableName, syncDbName, usage));

        if (!result.IsSuccess)
        {
            return (MaterialisationResult.Failure, result.Error);
        }

        return (result.Value, Maybe<string>.None);
    }

    /// <summary>
    /// Example: a fragment "dbo_Sales" gives "[#build_dbo_Sales]", 18 characters, returned
    /// unchanged. If the name were 120 characters, 4 over the limit, a 20-character ObjectName
    /// would be cut to its first 16 characters. Replace swaps every occurrence of ObjectName in the
    /// name. Items that are not database objects instead swap the fragment for their unescaped
    /// preferred alias.
    /// </summary>
    protected static string GetTemporaryTableName(SyncItemUsage usage)
    {
        var temporaryTableName = $"[#build_{usage.SyncItem.MaterialisationIdentifierFragment}]";

        int length = temporaryTableName.Length;

        if (length <= MAX_TEMP_TABLE_NAME_LENGTH)
        {
            return temporaryTableName;
        }

        if (usage.SyncItem is ISyncItemDbObject dataItemObject)
        {
            //ASCII characters are 1 byte
            int deleteLength = dataItemObject.ObjectName.Length - (length - MAX_TEMP_TABLE_NAME_LENGTH);
            string newName = dataItemObject.ObjectName.Substring(0, deleteLength);
            temporaryTableName = temporaryTableName.Replace(dataItemObject.ObjectName, newName);
        }
        else
        {
            temporaryTableName = temporaryTableName.Replace(usage.SyncItem.MaterialisationIdentifierFragment, usage.SyncItem.PreferredAlias.Unescaped);
        }

        return temporaryTableName;
    }

    /// <summary>
    /// Zero or several data items give false, because one filter set can't be baked into a table
    /// shared by several items.
    /// </summary>
    protected static bool CanMaterialiseWithFilters(SyncItemUsage usage)
    {
        if (usage.ProjectDataItems.Count() != 1)
        {
            return false;
        }

        var filters = usage.ProjectDataItems.Single().Filters;

        return filters.GetDateFilter().HasValue
            || filters.GetFilterClauses().HasValue;
    }

    /// <summary>
    /// Requires exactly one data item, because Single throws otherwise. It creates the empty temp
    /// table, then inserts from a sub-select aliased [item] with the item's filter SQL and
    /// parameters, locking the table. Identity insertion is enabled so identity values are copied,
    /// and the finally block turns it off again even when the insert throws.
    /// </summary>
    protected MaterialisationResult MaterialiseWithFilters(string syncItemTableName, string syncDbName, SyncItemUsage usage)
    {
        var tempTableName = GetTemporaryTableName(usage);
        var dataItem = usage.ProjectDataItems.Single();

        // Each conversion's select expression is qualified to the sync database; the same list
        // shapes the temp table and feeds the insert, so the columns line up by position.
        var selectElements = GetSelectFromConversionModels(dataItem.ConversionModels, syncDbName).ToList();

        //Create temp table
        var createTempTableStatement = new CreateTempTableStatement(tempTableName, selectElements, syncItemTableName, NO_RESULTS_WHERE_PREDICATE);
        _buildSchemaRepository.CreateTempHashTable(createTempTableStatement);

        //Fetch from db and save to temp table in one go
        var selectStatement = new SubSelectStatement(selectElements, syncItemTableName, Maybe<string>.None);

        // Target column names come from each conversion's target alias, in the same order as the
        // select elements above.
        var columnNames = GetColumnNamesFromConversionModels(dataItem.ConversionModels).ToList();

        // Ref data paging might reapply the insert when a timeout occurs. 
        // Temp tables create and drop for each page, so it should work fine with ref data paging
        var insertStatement = new InsertIntoStatement(tempTableName, columnNames, columnNames.Select(name => $"[item].{name}"),
            selectStatement.SQL, dataItem.Filters.GetSql(syncDbName), "WITH (TABLOCK)");

        try
        {
            _buildSchemaRepository.TrySetIdentityInsertion(tempTableName, true);
            _buildSchemaRepository.PopulateTempHashTable(insertStatement, dataItem.Filters.GetParameters());
        }
        finally
        {
            _buildSchemaRepository.TrySetIdentityInsertion(tempTableName, false);
        }
        
        return new MaterialisationResult(true, tempTableName, true);
    }

    private static IEnumerable<string> GetSelectFromConversionModels(IEnumerable<Conversion> conversionModels, string databaseName)
    {
        return conversionModels
            .Select(x => SyncSchemaRepository.FullyQualifyRegex(x.Select, databaseName));
    }

    private static IEnumerable<string> GetColumnNamesFromConversionModels(IEnumerable<Conversion> conversionModels)
    {
        return conversionModels
            .Select(model => model.Specs.TargetAlias.ToString());
    }

    /// <summary>
    /// When filters were already applied in the temp table, its columns are already converted, so
    /// "*" is selected; otherwise the conversion expressions are applied again. If the result has
    /// no table name, the query falls back to the source table. The date filter SQL is always added
    /// as the where clause.
    /// </summary>
    private static SubSelectStatement GetSubSelect(DataItems dataItem, string syncDbName, string syncItemTableName, MaterialisationResult materialisationResult)
    {
        IEnumerable<string> selects = !materialisationResult.IncludedFilters ? GetSelectFromConversionModels(dataItem.ConversionModels, syncDbName) : s_selectStar;
        var table = materialisationResult.TableName.GetValueOrDefault(syncItemTableName);

        var where = dataItem.Filters.GetDateFilterSql(syncDbName);

        return new SubSelectStatement(selects, table, where);
    }

    private void UpdateBuildTrace(MaterialisationResult materialisationResult)
    {
        // Once any item has materialised successfully, the trace flag stays true for the rest of
        // the build.
        _buildTrace.ViewsWereMaterialised |= materialisationResult.WasSuccessful;
    }

    private void LogMaterialisationTimings(Stopwatch stopwatch, DataItems dataItem)
    {
        var itemName = dataItem.sourceName + " / " + dataItem.name;

        // If the item carries no materialisation result, the message says "without".
        var filterString = dataItem.MaterialisationResult.Map(result => result.IncludedFilters ? "with" : "without").GetValueOrDefault("without");

        var elapsed = stopwatch.Elapsed;
        // Each logged duration is also added to the build's running materialisation total.
        _buildTimings.AddMaterialisationDuration(elapsed);

        var messageData = elapsed.ToHHMMSS()
            + " taken to materialise '" + itemName + "' " + filterString + " filters applied.";

        var entry = new LogEntry("INFO", LOGGING_TITLE, messageData);

        _buildLogger.Log(entry, true);
    }

    private void LogMaterialisationError(DataItems dataItem, bool attemptedToApplyFilters, string error)
    {
        var itemName = dataItem.sourceName + " / " + dataItem.name;
        var filterString = attemptedToApplyFilters ? "with" : "without";

        // The error text goes on its own line after the summary.
        var message = "Failed to materialise '" + itemName + "' " + filterString + " filters, the following error occured during the materialisation process:" + Environment.NewLine + error;

        var entry = new LogEntry("WARNING", LOGGING_TITLE, message);

        _buildLogger.Log(entry, true);
    }

    /// <summary>
    /// Return a result or throw; a thrown exception becomes a failed result and a warning for every
    /// data item of the usage.
    /// </summary>
    protected abstract MaterialisationResult Materialise(string syncItemTableName, string syncDbName, SyncItemUsage usage);
}
