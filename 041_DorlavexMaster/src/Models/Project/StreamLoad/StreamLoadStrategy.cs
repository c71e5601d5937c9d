/*
 * Chooses the staging and target tables for a stream and builds the stream-level and item-level
 * load strategies. Decorators are added according to whether the build is real-time, whether the
 * database is a finance database, and the kind of stream. GetStrategy is the entry point. The
 * strategy it returns hands out an item strategy for a given data item and runs stream-level work
 * in ProcessStream. The finance decorators run the retained earnings and trial balance updates
 * before they delegate.
 */
#nullable enable
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings;
using Dorlavex.Master.RealTime;
using Shared.Extensions;
using System.Linq;

namespace Dorlavex.Master.Models.Project.StreamLoad;

/// <summary>
/// Batch finance decorator for the Balance Sheet stream when the optimised load does not apply. It
/// passes the staging table as both arguments, so the updates work on the staged rows.
/// </summary>
internal class BatchStreamLoadStrategyFinanceBuilderDecorator : IStreamLoadStrategy {
    private readonly IStreamLoadStrategy _decoratee;

    public string TargetTableName => _decoratee.TargetTableName;
    public string StagingTableName => _decoratee.StagingTableName;

    public IStreamItemLoadStrategy GetStreamItemLoadStrategy(IDatabaseBuilder databaseBuilder, Stream stream, DataItems dataItem, StreamDataBuildRequest? realTimeBuildRequest) {
        return _decoratee.GetStreamItemLoadStrategy(databaseBuilder, stream, dataItem, realTimeBuildRequest);
    }

    public BatchStreamLoadStrategyFinanceBuilderDecorator(IStreamLoadStrategy decoratee) {
        _decoratee = decoratee;
    }

    public void ProcessStream(IDatabaseBuilder databaseBuilder, Stream stream) {
        var dbConnection = databaseBuilder.BuildDbConnection;
        int equityId = Stream.GetEquityID(dbConnection);
        Logger logger = new(
             new Stream.DoNothingLogDestination());

        bool isRetainedEarningsMappingEnabled = databaseBuilder.DatabaseFeatures.FsRetainedEarningsMappingIsEnabled;
        // Retained earnings entities are inserted first because both later updates take fields
        // derived from the returned records. First() throws if no record comes back.
        var retainedEarningsBranchEntityRecords = RetainedEarningsStep.InsertRetainedEarningsEntities(
            databaseBuilder.Project,
            equityId,
            dbConnection,
            isRetainedEarningsMappingEnabled,
            databaseBuilder.RetainedEarnings,
            logger);

        var commonFields = Stream.GetCommonFields(
            databaseBuilder.Project,
            retainedEarningsBranchEntityRecords.First());

        // Limited to rows of the Balance Sheet and Profit and Loss streams, looked up by name in
        // dbo.Streams.
        Stream.UpdateTrialBalance(
            databaseBuilder,
            StagingTableName,
            StagingTableName,
            commonFields,
            "where [StreamsID] in ((select [ID] from dbo.[Streams] where [Name] in ('Balance Sheet', 'Profit and Loss')))",
            dbConnection);

        var retainedEarningsFields = Stream.GetRetainedEarningsFields(
            databaseBuilder.Project,
            retainedEarningsBranchEntityRecords);

        // Limited to Profit and Loss rows. The subquery is compared with =, so it expects at most
        // one stream with that name.
        Stream.UpdateRetainedEarnings(
            databaseBuilder,
            StagingTableName,
            StagingTableName,
            retainedEarningsFields,
            "where [StreamsID] = (select [ID] from dbo.[Streams] where [Name] = 'Profit and Loss')" + string.Empty,
            dbConnection);

        _decoratee.ProcessStream(databaseBuilder, stream);
    }
}


/// <summary>
/// Used when both the builder and the stream require the financial load optimisation, in which case
/// each stream's rows are staged in its own #Quanta_ temporary table.
/// </summary>
internal class BatchStreamLoadStrategyOptimizedFinanceBuilderDecorator : IStreamLoadStrategy {
    private readonly IStreamLoadStrategy _decoratee;

    public string TargetTableName => _decoratee.TargetTableName;
    public string StagingTableName => _decoratee.StagingTableName;

    public IStreamItemLoadStrategy GetStreamItemLoadStrategy(IDatabaseBuilder databaseBuilder, Stream stream, DataItems dataItem, StreamDataBuildRequest? realTimeBuildRequest) {
        return _decoratee.GetStreamItemLoadStrategy(databaseBuilder, stream, dataItem, realTimeBuildRequest);
    }

    public BatchStreamLoadStrategyOptimizedFinanceBuilderDecorator(IStreamLoadStrategy decoratee) {
        _decoratee = decoratee;
    }

    public void ProcessStream(IDatabaseBuilder databaseBuilder, Stream stream) {
        // Every optimised stream first moves its staged rows into the target table, under a table
        // lock.
        var insertQuery = $@"INSERT INTO [{databaseBuilder.BuildDatabaseName}]..{TargetTableName} WITH (TABLOCK) SELECT * FROM [{databaseBuilder.BuildDatabaseName}]..{StagingTableName}";
        databaseBuilder.BuildDbConnection.ExecuteSqlCommand(insertQuery, databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan);

        // Only the Balance Sheet stream runs the finance steps. It reads the Balance Sheet and
        // Profit and Loss temporary tables by name and writes into the target table with no extra
        // where clause, so both temporary tables must still exist when it runs.
        if (stream.Name == "Balance Sheet") {
            Logger logger = new(
                new Stream.DoNothingLogDestination());

            var dbConnection = databaseBuilder.BuildDbConnection;
            int equityId = Stream.GetEquityID(dbConnection);
            bool isRetainedEarningsMappingEnabled = databaseBuilder.DatabaseFeatures.FsRetainedEarningsMappingIsEnabled;

            var retainedEarningsBranchEntityRecords = RetainedEarningsStep.InsertRetainedEarningsEntities(
                databaseBuilder.Project,
                equityId,
                dbConnection,
                isRetainedEarningsMappingEnabled,
                databaseBuilder.RetainedEarnings,
                logger);

            var commonFields = Stream.GetCommonFields(
                databaseBuilder.Project,
                retainedEarningsBranchEntityRecords.First());

            var balanceSheetStagingTableName = "#Quanta_Balance Sheet".QuoteIdentifier();
            Stream.UpdateTrialBalance(
                databaseBuilder,
                balanceSheetStagingTableName,
                TargetTableName,
                commonFields,
                string.Empty,
                dbConnection);

            var profitAndLossStagingTableName = "#Quanta_Profit and Loss".QuoteIdentifier();
            Stream.UpdateTrialBalance(
                databaseBuilder,
                profitAndLossStagingTableName,
                TargetTableName,
                commonFields,
                string.Empty,
                dbConnection);

            var retainedEarningsStagingTableName = "#Quanta_Profit and Loss".QuoteIdentifier();
            var retainedEarningsFields = Stream.GetRetainedEarningsFields(
                databaseBuilder.Project,
                retainedEarningsBranchEntityRecords);

            Stream.UpdateRetainedEarnings(
                databaseBuilder,
                retainedEarningsStagingTableName,
                TargetTableName,
                retainedEarningsFields,
                string.Empty,
                dbConnection);
        }

        _decoratee.ProcessStream(databaseBuilder, stream);
    }
}

internal class StreamLoadStrategy : IStreamLoadStrategy {
    /// <summary>
    /// Target name given in every case whose staging table is the permanent Quanta or QuantaB table
    /// rather than a # temporary table.
    /// </summary>
    internal const string UNUSED_TABLE_NAME = "unused";

    public string TargetTableName { get; }
    public string StagingTableName { get; }

    public StreamLoadStrategy(string targetTableName, string stagingTableName) {
        TargetTableName = targetTableName;
        StagingTableName = stagingTableName;
    }

    public static IStreamLoadStrategy GetStrategy(IDatabaseBuilder databaseBuilder, Stream stream, StreamDataBuildRequest? realTimeBuildRequest) {
        bool IsRealTimeRequest() => realTimeBuildRequest != null;

        string stagingTableName;
        string targetTableName;

        // A real-time finance build stages in #QuantaB and targets QuantaB, and a real-time
        // non-finance build loads QuantaB. In batch builds, optimised streams stage in
        // #Quanta_<stream name> and target Quanta, BF streams load QuantaB, and other streams load
        // Quanta. For example, an optimised Balance Sheet stream stages in #Quanta_Balance Sheet.
        if (IsRealTimeRequest()) {
            if (databaseBuilder.IsFinanceDatabase) {
                stagingTableName = "#QuantaB";
                targetTableName = "QuantaB";
            } else {
                stagingTableName = "QuantaB";
                targetTableName = UNUSED_TABLE_NAME;
            }
        } else {
            // Must match the test in the decorator step below, so the optimised tables and the
            // optimised decorator are always chosen together.
            if (databaseBuilder.RequiresFinancialDatabaseLoadOptimisation() && stream.RequiresFinancialDatabaseLoadOptimisation()) {
                stagingTableName = $"#Quanta_{stream.Name}";
                targetTableName = "Quanta";
            } else if (stream.IsBFStream) {
                stagingTableName = "QuantaB";
                targetTableName = UNUSED_TABLE_NAME;
            } else {
                stagingTableName = "Quanta";
                targetTableName = UNUSED_TABLE_NAME;
            }
        }

        // Names are quoted once here, so decorators and item strategies receive them already
        // quoted.
        IStreamLoadStrategy strategy = new StreamLoadStrategy(targetTableName.QuoteIdentifier(), stagingTableName.QuoteIdentifier());

        // Real-time requests get no stream-level decorator. The non-optimised finance decorator
        // applies only to a finance Balance Sheet stream when optimisation does not.
        if (!IsRealTimeRequest()) {
            if (databaseBuilder.RequiresFinancialDatabaseLoadOptimisation() && stream.RequiresFinancialDatabaseLoadOptimisation()) {
                strategy = new BatchStreamLoadStrategyOptimizedFinanceBuilderDecorator(strategy);
            } else if (databaseBuilder.IsFinanceDatabase && stream.Name == "Balance Sheet") {
                strategy = new BatchStreamLoadStrategyFinanceBuilderDecorator(strategy);
            }
        }

        return strategy;
    }

    public IStreamItemLoadStrategy GetStreamItemLoadStrategy(IDatabaseBuilder databaseBuilder, Stream stream, DataItems dataItem, StreamDataBuildRequest? realTimeBuildRequest) {
        bool IsRealTimeRequest() => realTimeBuildRequest != null;

        // The hint is WITH (TABLOCK) for every batch load and for real-time finance loads; only
        // real-time non-finance loads get an empty hint.
        AbstractStreamItemLoadStrategy strategy =
            new StreamItemLoadStrategy(
                TargetTableName,
                StagingTableName,
            //Finance needs with (tablock) to work.  V6 has standard bulk copy feature enabled but V5 doesn't.
            (!IsRealTimeRequest() || databaseBuilder.IsFinanceDatabase) ? "WITH (TABLOCK)" : string.Empty);

        // The sequence-range decorator must be innermost, because the BF and non-BF decorators
        // cast to IRealTimeStreamItemLoadStrategy and read its SequencePredicate. The finance
        // decorator, when added, wraps them all.
        if (IsRealTimeRequest()) {
            strategy = new RealTimeStreamItemLoadStrategyDecorator(strategy, realTimeBuildRequest!);
            if (stream.IsBFStream) {
                strategy = new RealTimeStreamItemLoadStrategyBFStreamDecorator((IRealTimeStreamItemLoadStrategy)strategy);
            } else {
                strategy = new RealTimeStreamItemLoadStrategyNonBFStreamDecorator((IRealTimeStreamItemLoadStrategy)strategy);
            }
            if (databaseBuilder.IsFinanceDatabase) {
                strategy = new RealTimeStreamItemLoadStrategyFinanceBuilderDecorator(strategy);
            }
        } else {
            // Batch loads of a real-time sync item, and of any BF stream, are capped at the cached
            // maximum sequence, which is recorded after the load.
            if (databaseBuilder.SyncItemContext.IsRealTimeItem(dataItem.id) || stream.IsBFStream) {
                strategy = new BatchStreamItemLoadStrategyRealTimeItemDecorator(strategy);
            }
        }

        return strategy;
    }

    public void ProcessStream(IDatabaseBuilder databaseBuilder, Stream stream) {
        //no implementation
    }
}
