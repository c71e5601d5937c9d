/*
 * Counts the rows of an item's table in the sync schema and turns any failure into an empty
 * result. Also defines a name-and-SQL pair for item views that can be filled from an entity or
 * from a web DTO.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;
using Shared.Sql;
using Shared.Sql.Connection;
using System;
using NLog;

namespace Dorlavex.Sync.Server;

public static class ItemDataExtensions
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static Maybe<int> TryPerformRowCountOnTable(
        this EFItem item, IWrappedDBConnection wrappedConnection, TimeSpan? timeout = null) =>
        TryPerformRowCountOnTable(Identifier.Create("sync"), Identifier.Create(item.ObjectName), wrappedConnection, timeout);

    public static Maybe<int> TryPerformRowCountOnTable(
        Identifier schema, Identifier objectName, IWrappedDBConnection wrappedConnection, TimeSpan? timeout = null)
    {
        // Schema and object name go in as Identifier values, not raw strings; the extension
        // overload passes sync and the item's ObjectName.
        string rowCountQuerySQL = $"SELECT count(*) FROM {schema}.{objectName}";

        try
        {
            return wrappedConnection.Integer(rowCountQuerySQL, timeout);
        }
        catch(Exception e)
        {
            // Every exception is logged as a warning with the query and timeout and reported as
            // None, so callers must treat None as an unknown count.
            Logger.Warn(e, "Unable to perform {sql} with timeout of {timeout}.", rowCountQuerySQL, timeout);
            return Maybe.None;
        }
    }
}

public struct ItemViewDefinition
{
    public static ItemViewDefinition FromItemEntity(EFItem item) =>
        new ItemViewDefinition
        {
            ItemName = item.Name,
            SQL      = item.SQL
        };

    public static ItemViewDefinition FromDTO(CrossRuntime.WebApi.ItemDto item) =>
        new ItemViewDefinition
        {
            ItemName = item.Name,
            SQL      = item.SQL
        };

    /// <summary>
    /// None holds empty strings, unlike default(ItemViewDefinition), whose properties are null.
    /// </summary>
    public static readonly ItemViewDefinition None
        = new ItemViewDefinition
        {
            ItemName = string.Empty,
            SQL      = string.Empty
        };

    public string ItemName { get; set; }

    public string SQL { get; set; }
}
