/*
 * Maps an item record to the database object that backs it in the sync schema, and creates or
 * drops that item's view. GetForItem checks that the table or view exists, reads its column names
 * and SQL types, and wraps them as a table or view data source. CreateUnderlyingView runs the
 * item's placeholder-resolved SQL as a view, then reloads it through GetForItem to flag whether it
 * looks like budget data. When the create or drop statement fails, the error is logged and
 * rethrown as a validation report naming the item.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;

using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Validation;

namespace Dorlavex.Sync.Server.ItemData
{
  public class SyncItemDatabaseObjectRepository : ISyncItemDatabaseObjectRepository
  {
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    public SyncItemDatabaseObjectRepository(IDbSet<EFItem> itemsDbSet, ISyncSqlConnectionCache syncSqlConnectionCache, ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver)
    {
      ItemsDbSet = itemsDbSet;
      SyncSqlConnectionCache = syncSqlConnectionCache;
      CoreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
    }

    private IDbSet<EFItem> ItemsDbSet { get; }

    private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

    private ICoreDatabasePlaceholderResolver CoreDatabasePlaceholderResolver { get; }

    private static string Schema { get; } = "sync";

    private static Identifier SchemaIdentifier { get; } = Identifier.Create(Schema);

    /// <summary>
    /// Returns None rather than throwing when the database object is missing, but throws if the
    /// item record itself is not found.
    /// </summary>
    public Maybe<ISyncItemDbObject> GetForItem(int itemID)
    {
      var itemEntity = ItemsDbSet.FindOrThrowNotFound(itemID);

      var objectName = itemEntity.ObjectName;

      Identifier.Create(objectName);

      // Split views are checked as views too, matching the SyncItemView chosen for them below.
      if (itemEntity.IsView || itemEntity.IsSplitView)
      {
        if (!SyncSqlConnectionCache.WrappedSqlConnection.DoesViewExist(objectName, Schema))
        {
          return Maybe<ISyncItemDbObject>.None;
        }
      }
      else
      {
        if (!SyncSqlConnectionCache.WrappedSqlConnection.DoesTableExist(objectName, Schema))
        {
          return Maybe<ISyncItemDbObject>.None;
        }
      }

      // Each column keeps the name and SQL type read from the database, with no title or source
      // alias.
      var columns = SyncSqlConnectionCache.WrappedSqlConnection.GetColumnNamesWithType(objectName, Schema).Select(cn => new Column(cn.Item1, null, cn.Item2)).ToList();

      ISyncItemDbObject underlying;

      if (!itemEntity.IsView && !itemEntity.IsSplitView)
      {
        underlying = new SyncItemTable(itemID, itemEntity.ObjectName, columns);
      }
      else
      {
        underlying = new SyncItemView(itemID, itemEntity.ObjectName, columns);
      }

      return Maybe.From(underlying);
    }

    public void CreateUnderlyingView(int itemID)
    {
      var itemEntity = ItemsDbSet.FindOrThrowNotFound(itemID);

      // Only plain views are built from item SQL; split views and tables return without any
      // change.
      if (!itemEntity.IsView)
      {
        return;
      }

      var viewIdentifier = Identifier.Create(itemEntity.ObjectName);

      var resolvedSql = CoreDatabasePlaceholderResolver.GetPlaceholderResolvedString(itemEntity.SQL);

      var sql = $"create view {SchemaIdentifier}.{viewIdentifier} as {resolvedSql}";

      try
      {
        SyncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(sql);
      }
      catch (Exception ex)
      {
        // LogAndRethrowWrappedException always throws, so a failed create never reaches the reload
        // below.
        LogAndRethrowWrappedException(ex, itemEntity);
      }

      // Reloading reads the new view's columns, and it throws if the view is still not found.
      var underlying = GetForItem(itemID).GetValueOrThrow();

      itemEntity.LooksLikeBudgetData = underlying.LooksLikeBudgetData;
    }

    public void DropUnderlyingView(int itemID)
    {
      var itemEntity = ItemsDbSet.FindOrThrowNotFound(itemID);

      if (!itemEntity.IsView)
      {
        return;
      }

      var viewName = itemEntity.ObjectName;

      var viewIdentifier = Identifier.Create(viewName);

      // The existence guard makes the drop a no-op for a missing view, so RecreateUnderlyingView
      // also works before any view exists. Schema and name are bound as parameters in the lookup,
      // while the drop itself needs them formatted as identifiers.
      var sql = $"if exists(select 1 from INFORMATION_SCHEMA.VIEWS where TABLE_SCHEMA = @schema and TABLE_NAME = @viewName) drop view {SchemaIdentifier}.{viewIdentifier}";

      var parameters = new DbParameter[]
      {
        new SqlParameter("@schema", Schema),
        new SqlParameter("@viewName", viewName),
      };

      try
      {
        SyncSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(sql, parameters);
      }
      catch (Exception ex)
      {
        LogAndRethrowWrappedException(ex, itemEntity);
      }
    }

    public void RecreateUnderlyingView(int itemID)
    {
      DropUnderlyingView(itemID);

      CreateUnderlyingView(itemID);
    }

    private void LogAndRethrowWrappedException(Exception exception, EFItem itemEntity)
    {
      _logger.Error(exception);

      var report = new Report("Item", itemEntity.ID.ToString());

      report.AddMessage(new Message("Name", exception.Message));

      throw new NotValidException(report);
    }
  }
}
