#nullable enable
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Models.Project.StreamLoad;

/// <summary>
/// Real-time loads into a finance database: the item's new rows are staged in a temporary copy of
/// the target table, copied into the target, and the trial balance and retained earnings rows the
/// batch finance build derives from the Balance Sheet and Profit and Loss streams are derived from
/// the staged rows too. The staging table lives for one item.
/// </summary>
internal class RealTimeStreamItemLoadStrategyFinanceBuilderDecorator : AbstractStreamItemLoadStrategyDecorator {
    public RealTimeStreamItemLoadStrategyFinanceBuilderDecorator(IInternalStreamItemLoadStrategy decoratee) : base(decoratee) {
    }

    public override void OnLoading(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
        dbConnection.ExecuteSqlCommand(
            $"if object_id('tempdb..{StagingTableName}') is not null drop table {StagingTableName}",
            databaseBuilder.GetCancellationToken(),
            databaseBuilder.SqlCommandTimeoutTimeSpan);
        dbConnection.ExecuteSqlCommand(
            CreateQuantaTableStep.GetCreateTableSQL(databaseBuilder, StagingTableName),
            databaseBuilder.GetCancellationToken(),
            databaseBuilder.SqlCommandTimeoutTimeSpan);

        Decoratee.OnLoading(databaseBuilder, dbConnection, stream, fullyQualifiedSource, dataItem);
    }

    /// <summary>
    /// The target holds the new rows and their finance rows before the inner strategies update
    /// statistics and the modified time.
    /// </summary>
    public override void OnLoaded(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem) {
        var insertQuery = $"INSERT INTO [{databaseBuilder.BuildDatabaseName}]..{TargetTableName} SELECT * FROM {StagingTableName}";
        dbConnection.ExecuteSqlCommand(insertQuery, databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan);

        if (stream.Name == "Balance Sheet" || stream.Name == "Profit and Loss") {
            Logger logger = new(new Stream.DoNothingLogDestination());

            int equityId = Stream.GetEquityID(dbConnection);
            var retainedEarningsBranchEntityRecords = RetainedEarningsStep.InsertRetainedEarningsEntities(
                databaseBuilder.Project,
                equityId,
                dbConnection,
                databaseBuilder.DatabaseFeatures.FsRetainedEarningsMappingIsEnabled,
                databaseBuilder.RetainedEarnings,
                logger);

            var commonFields = Stream.GetCommonFields(
                databaseBuilder.Project,
                retainedEarningsBranchEntityRecords.First());

            Stream.UpdateTrialBalance(
                databaseBuilder,
                StagingTableName,
                TargetTableName,
                commonFields,
                string.Empty,
                dbConnection);

            // Retained earnings come from Profit and Loss rows only.
            if (stream.Name == "Profit and Loss") {
                var retainedEarningsFields = Stream.GetRetainedEarningsFields(
                    databaseBuilder.Project,
                    retainedEarningsBranchEntityRecords);

                Stream.UpdateRetainedEarnings(
                    databaseBuilder,
                    StagingTableName,
                    TargetTableName,
                    retainedEarningsFields,
                    string.Empty,
                    dbConnection);
            }
        }

        dbConnection.ExecuteSqlCommand($"drop table {StagingTableName}", databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan);

        Decoratee.OnLoaded(databaseBuilder, dbConnection, stream, dataItem);
    }
}
