/*
 * Decorators that wrap an item load strategy, pass every call and property through to it, and add
 * work around the hooks. The real-time variants narrow the copy to a range of SyncRowNumber values
 * or, for BF streams, reload whole periods in QuantaB. The batch variant caps the copy at the
 * cached maximum sequence and records that value afterwards. Filters travel by setting
 * AdditionalWhereClause, which writes through to the innermost strategy that ProcessItem reads.
 * Each decorator here calls the wrapped OnLoading before it assigns, so the outermost assignment
 * is the one that takes effect.
 */
#nullable enable
using Dorlavex.Database.Options;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.RealTime;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Master.Models.Project.StreamLoad;

internal abstract class AbstractRealTimeStreamItemLoadStrategyDecorator : AbstractStreamItemLoadStrategyDecorator, IRealTimeStreamItemLoadStrategy {
    private readonly IRealTimeStreamItemLoadStrategy _decoratee;

    public AbstractRealTimeStreamItemLoadStrategyDecorator(IRealTimeStreamItemLoadStrategy decoratee) : base(decoratee) {
        _decoratee = decoratee;
    }

    /// <summary>
    /// The value is read from the wrapped real-time strategy, so the BF and non-BF decorators
    /// obtain the range built by RealTimeStreamItemLoadStrategyDecorator.
    /// </summary>
    public string SequencePredicate => _decoratee.SequencePredicate;
}

internal abstract class AbstractStreamItemLoadStrategyDecorator : AbstractStreamItemLoadStrategy {

    public AbstractStreamItemLoadStrategyDecorator(IInternalStreamItemLoadStrategy decoratee) {
        Decoratee = decoratee;
    }

    protected IInternalStreamItemLoadStrategy Decoratee { get; }
    public override string TargetTableName => Decoratee.TargetTableName;
    public override string StagingTableName => Decoratee.StagingTableName;

    /// <summary>
    /// Reads and writes go straight to the wrapped strategy, so a value set at any decorator level
    /// reaches the base strategy's ProcessItem.
    /// </summary>
    public override AndFilterClauses AdditionalWhereClause {
        get => Decoratee.AdditionalWhereClause;
        set => Decoratee.AdditionalWhereClause = value;
    }

    public override void OnLoading(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
        Decoratee.OnLoading(databaseBuilder, dbConnection, stream, fullyQualifiedSource, dataItem);
    }

    public override void ProcessItem(List<string> buildColumns, List<string> syncColumns, List<string> joins, IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, string fullyQualifiedSource, DataItems dataItem) {
        Decoratee.ProcessItem(buildColumns, syncColumns, joins, databaseBuilder, dbConnection, fullyQualifiedSource, dataItem);
    }

    public override void OnLoaded(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem) {
        Decoratee.OnLoaded(databaseBuilder, dbConnection, stream, dataItem);
    }

}

//keep this implementation in Dorlavex.Master
internal class BatchStreamItemLoadStrategyRealTimeItemDecorator : AbstractStreamItemLoadStrategyDecorator {
    /// <summary>
    /// Captured in OnLoading and written out in OnLoaded, so the same instance must run both, in
    /// that order. If no cached maximum exists it stays null, and null is what gets recorded.
    /// </summary>
    private int? _upperBoundSyncRowNumber;
    /// <summary>
    /// Accepts any AbstractStreamItemLoadStrategy, so in batch loads it wraps the base strategy
    /// directly.
    /// </summary>
    public BatchStreamItemLoadStrategyRealTimeItemDecorator(AbstractStreamItemLoadStrategy decoratee) : base(decoratee) {
    }

    public override void OnLoading(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
        Decoratee.OnLoading(databaseBuilder, dbConnection, stream, fullyQualifiedSource, dataItem);

        _upperBoundSyncRowNumber = databaseBuilder.RealTimeItemsManager.GetCachedMaxSequence(
            dataItem.id,
            databaseBuilder.SyncDbConnection,
            databaseBuilder.SqlCommandTimeoutTimeSpan);

        // With no cached maximum no cap is added and the whole source is copied; a cached value of
        // 500 gives the filter item.[SyncRowNumber] <= 500.
        if (_upperBoundSyncRowNumber.HasValue) {
            AdditionalWhereClause = new AndFilterClauses($"{ITEM_ALIAS}.[SyncRowNumber] <= {_upperBoundSyncRowNumber}");
        }
    }

    public override void OnLoaded(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem) {
        Decoratee.OnLoaded(databaseBuilder, dbConnection, stream, dataItem);

        //Update the database real time sequence
        new DatabaseLatestRealTimeSequenceFacade(dataItem.id, databaseBuilder.BuildDbConnection).SetValue(_upperBoundSyncRowNumber);
    }
}

//keep this implementation in Dorlavex.Master 
internal class RealTimeStreamItemLoadStrategyBFStreamDecorator : AbstractRealTimeStreamItemLoadStrategyDecorator {
    public RealTimeStreamItemLoadStrategyBFStreamDecorator(IRealTimeStreamItemLoadStrategy decoratee) : base(decoratee) {
    }

    public override void OnLoading(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
        Decoratee.OnLoading(databaseBuilder, dbConnection, stream, fullyQualifiedSource, dataItem);

        //Determine the periods to be deleted from QuantaB
        EnumerableRowCollection<DataRow> deletions = dbConnection.DataTable($"select min([PeriodStartDate]) as periodstartdate, max([PeriodEndDate]) as periodenddate from {fullyQualifiedSource} as item where {SequencePredicate}").AsEnumerable();

        // Single() expects the one aggregate row; a null minimum or maximum (no matching rows)
        // means there is nothing to replace, so only the empty sequence range is loaded.
        DataRow range = deletions.Single();
        if (range["PeriodStartDate"] is DBNull || range["PeriodEndDate"] is DBNull) {
            AdditionalWhereClause = new AndFilterClauses(SequencePredicate);
            return;
        }
        // Both bounds come from the single aggregate row over the new sequence range. Rows already
        // in QuantaB for this build within that window are deleted. The copy filter then selects
        // source rows lying wholly inside the window, not just the new sequence rows, so those
        // periods are reloaded complete.
        DateTime earliestPeriodStart = deletions.Select(deletion => (DateTime)deletion["PeriodStartDate"]).Single();
        DateTime latestPeriodEnded = deletions.Select(deletion => (DateTime)deletion["PeriodEndDate"]).Single();

        //Delete old periods from QuantaB

        Stream.DeleteFromQuantaB(dbConnection, stream.BuildID, earliestPeriodStart, latestPeriodEnded, databaseBuilder.GetCancellationToken());

        //Copy periods into QuantaB
        AdditionalWhereClause = new AndFilterClauses("([PeriodStartDate] >= @earliestperiodstartdate and [PeriodEndDate] <= @latestperiodenddate)", new[] {
            new SqlParameter("earliestperiodstartdate", earliestPeriodStart),
            new SqlParameter("latestperiodenddate", latestPeriodEnded),
        });
    }
}

/// <summary>
/// Loading strategy decorator for non-BF (Balance Forward) streams.
/// </summary>
internal class RealTimeStreamItemLoadStrategyNonBFStreamDecorator : AbstractRealTimeStreamItemLoadStrategyDecorator {
    public RealTimeStreamItemLoadStrategyNonBFStreamDecorator(IRealTimeStreamItemLoadStrategy decoratee) : base(decoratee) {
    }

    public override void OnLoading(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
        Decoratee.OnLoading(databaseBuilder, dbConnection, stream, fullyQualifiedSource, dataItem);

        // Non-BF streams copy only the rows whose SyncRowNumber lies in the new sequence range.
        AdditionalWhereClause = new AndFilterClauses(SequencePredicate);
    }
}

//keep this implementation in Dorlavex.Master
internal class RealTimeStreamItemLoadStrategyDecorator : AbstractStreamItemLoadStrategyDecorator, IRealTimeStreamItemLoadStrategy {
    private StreamDataBuildRequest _realTimeBuildRequest;

    public RealTimeStreamItemLoadStrategyDecorator(IInternalStreamItemLoadStrategy decoratee, StreamDataBuildRequest realTimeBuildRequest) : base(decoratee) {
        _realTimeBuildRequest = realTimeBuildRequest;
    }

    public string SequencePredicate {
        get {
            // The lower bound is exclusive and the upper bound inclusive: a stored value of 100
            // and a new value of 150 give > 100 AND <= 150.
            return $"{ITEM_ALIAS}.[SyncRowNumber] > {_realTimeBuildRequest.LatestSequenceNumberCurrentlyStoredInDatabase} " + Environment.NewLine +
                   $"AND {ITEM_ALIAS}.[SyncRowNumber] <= {_realTimeBuildRequest.LatestSequenceNumberForNewData}";
        }
    }

    /// <summary>
    /// Runs only after the wrapped OnLoaded: it refreshes the stream statistics for the build, then
    /// stamps the post-build modified time in UTC.
    /// </summary>
    public override void OnLoaded(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem) {
        Decoratee.OnLoaded(databaseBuilder, dbConnection, stream, dataItem);

        //Need to update deleted totals too after the item has been processed
        new StreamStatisticsUpdater(dbConnection, databaseBuilder.SqlCommandTimeoutTimeSpan).Update(stream.BuildID);

        new DatabasePostBuildModifiedOnFacade(dbConnection).SetValue(DateTime.UtcNow);
    }
}
