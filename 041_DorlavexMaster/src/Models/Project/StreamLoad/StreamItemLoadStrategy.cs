/*
 * Undecorated item load strategy. Its two loading hooks do nothing, and ProcessItem copies the
 * item's source rows into the staging table through Stream.CopyIntoQuanta, passing the hint string
 * on unchanged.
 */
#nullable enable
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Shared.Sql.Connection;
using System.Collections.Generic;

namespace Dorlavex.Master.Models.Project.StreamLoad;

internal class StreamItemLoadStrategy : AbstractStreamItemLoadStrategy {

    public override string TargetTableName { get; }
    public override string StagingTableName { get; }

    /// <summary>
    /// Starts empty, so ProcessItem always has a clause to join even when no decorator replaces it.
    /// </summary>
    public override AndFilterClauses AdditionalWhereClause { get; set; } = new AndFilterClauses();

    private string _hint { get; } = string.Empty;

    public StreamItemLoadStrategy(string targetTableName, string stagingTableName, string hint) {
        TargetTableName = targetTableName;
        StagingTableName = stagingTableName;
        _hint = hint;
    }

    public override void OnLoading(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem) {
    }

    public override void OnLoaded(IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem) {
    }

    public override void ProcessItem(
        List<string> buildColumns,
        List<string> syncColumns,
        List<string> joins,
        IDatabaseBuilder databaseBuilder,
        IWrappedDBConnection dbConnection,
        string fullyQualifiedSource,
        DataItems dataItem) {
        // When GetFilterClauses yields a value, the item's own filters are joined with
        // AdditionalWhereClause. When it yields none, AdditionalWhereClause is used alone. That
        // clause is empty unless a decorator assigned one during OnLoading.
        var clauses =
            dataItem.Filters.GetFilterClauses()
            .Map(clauses => clauses.Join(AdditionalWhereClause)).GetValueOrDefault(AdditionalWhereClause);

        Stream.CopyIntoQuanta(
            StagingTableName,
            _hint,
            buildColumns,
            syncColumns,
            joins,
            dbConnection,
            fullyQualifiedSource,
            ITEM_ALIAS,
            clauses,
            databaseBuilder.SqlCommandTimeoutTimeSpan,
            databaseBuilder.GetCancellationToken());
    }

}
