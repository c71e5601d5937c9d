/*
 * Defines the template for loading one data item into a stream. LoadItem runs OnLoading, then
 * ProcessItem, then OnLoaded, always in that order. Subclasses supply those three steps, the table
 * names and an extra filter. The real-time base adds a sequence predicate that decorators turn
 * into row filters.
 */
#nullable enable
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Models.Project.StreamLoad;

internal abstract class AbstractRealTimeStreamItemLoadStrategy : AbstractStreamItemLoadStrategy, IRealTimeStreamItemLoadStrategy {
    public abstract string SequencePredicate { get; set; }
}

internal abstract class AbstractStreamItemLoadStrategy : IInternalStreamItemLoadStrategy {
    /// <summary>
    /// Alias for the source in the generated copy query; filters that decorators add name columns
    /// through it, as in item.[SyncRowNumber].
    /// </summary>
    protected const string ITEM_ALIAS = "item";

    #region -- strategy --

    /// <summary>
    /// The order matters because decorators set AdditionalWhereClause in OnLoading, ProcessItem
    /// reads it when it builds the copy, and OnLoaded runs only after the copy has returned.
    /// </summary>
    public void LoadItem(List<string> buildColumns, List<string> syncColumns, List<string> joins, IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
        OnLoading(databaseBuilder, dbConnection, stream, fullyQualifiedSource, dataItem);
        ProcessItem(buildColumns, syncColumns, joins, databaseBuilder, dbConnection, fullyQualifiedSource, dataItem);
        OnLoaded(databaseBuilder, dbConnection, stream, dataItem);
    }

    public abstract void OnLoading(IDatabaseBuilder DatabaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem);

    public abstract void OnLoaded(IDatabaseBuilder DatabaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem);

    public abstract void ProcessItem(
        List<string> buildColumns,
        List<string> syncColumns,
        List<string> joins,
        IDatabaseBuilder databaseBuilder,
        IWrappedDBConnection dbConnection,
        string fullyQualifiedSource,
        DataItems dataItem);
    #endregion

    #region -- internal interface --

    public abstract string TargetTableName { get; }
    public abstract string StagingTableName { get; }

    public abstract AndFilterClauses AdditionalWhereClause { get; set; }

    #endregion
}
