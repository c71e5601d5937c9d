/*
 * Reads an item table's high-water mark, the maximum of its HWM column in the sync schema,
 * optionally narrowed by equality filters, and counts the rows holding that maximum. Name-based
 * overloads first confirm through the entity model that the item and column exist, and ID-based
 * overloads load the item entity and delegate. Date columns come back as a fixed-format string,
 * wrapped in apostrophes by default, and other types come back as the query returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using System.Globalization;

namespace Dorlavex.Master.Contexts.Item;

public class ItemHighWaterMarkFinder : IItemHighWaterMarkFinder
{
    public ItemHighWaterMarkFinder(ISyncSqlConnectionCache syncSqlConnectionCache, ISyncEntities syncEntities)
    {
        SyncSqlConnectionCache = syncSqlConnectionCache;
        SyncEntities = syncEntities;
    }

    private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }
    private ISyncEntities SyncEntities { get; }

    public string GetHighWaterMark(string sourceName, string itemName, string hwmColumnName,
        bool quoteDateHwm = true)
    {
        // Throws NotFoundException before any SQL runs if the item or column is missing, and the
        // column's type later decides the date formatting.
        var column = SetupHwmColumnForSqlQuery(sourceName, itemName, hwmColumnName);

        // For source "Sales" and item "Orders", the query targets Sales_Orders, passed through
        // QuoteIdentifier, in schema sync.
        var unquotedTableName = sourceName + "_" + itemName;
        var tableName = unquotedTableName.QuoteIdentifier();
        var quotedHwmColumnName = hwmColumnName.QuoteIdentifier();

        return QueryHwmValue(quoteDateHwm, quotedHwmColumnName, tableName, column, null, null);
    }

    public string GetHighWaterMark(string sourceName, string itemName, string hwmColumnName, List<HwmFilterDto>? hwmFilters,
        bool quoteDateHwm = true)
    {
        var column = SetupHwmColumnForSqlQuery(sourceName, itemName, hwmColumnName);

        var unquotedTableName = sourceName + "_" + itemName;
        var tableName = unquotedTableName.QuoteIdentifier();
        var quotedHwmColumnName = hwmColumnName.QuoteIdentifier();

        string quotedFilterColumnName;
        string sqlParameterName;
        SqlParameter sqlParameter;
        List<SqlParameter> sqlParameters;
        var hwmFilterClause = "";

        // A null or empty list adds no WHERE clause. Only quoted column names are spliced into the
        // SQL, and filter values always go in as parameters.
        if (hwmFilters != null && hwmFilters.Count > 0)
        {
            sqlParameters = new List<SqlParameter>();
            if (hwmFilters.Count == 1 && hwmFilters[0] != null)
            {
                quotedFilterColumnName = hwmFilters[0].SelectedHwmFilter.QuoteIdentifier();
                hwmFilterClause = " WHERE " + quotedFilterColumnName + " = @hwmFilter0";
                sqlParameter = new SqlParameter("@hwmFilter0", hwmFilters[0].HwmFilterValue);
                sqlParameters.Add(sqlParameter);
            }
            else
            {
                // Parameter names come from IndexOf in the original list, so [A, null, B] gives "A
                // = @hwmFilter0 AND B = @hwmFilter2". Parameters are added as a side effect of
                // Select, which string.Join enumerates before sqlParameters.ToArray runs.
                hwmFilterClause = " WHERE " + string.Join(" AND ", hwmFilters.Where(
                    hwmf => (hwmf) != null)
                    .Select(hwmf =>
                    {
                        quotedFilterColumnName = hwmf.SelectedHwmFilter.QuoteIdentifier();
                        sqlParameterName = $"@hwmFilter{hwmFilters.IndexOf(hwmf)}";
                        sqlParameter = new SqlParameter(sqlParameterName, hwmf.HwmFilterValue);
                        sqlParameters.Add(sqlParameter);
                        return $"{quotedFilterColumnName} = {sqlParameterName}";
                    }));
            }

            return QueryHwmValue(quoteDateHwm, quotedHwmColumnName, tableName, column, hwmFilterClause, sqlParameters.ToArray());
        }
        else
        {
            return QueryHwmValue(quoteDateHwm, quotedHwmColumnName, tableName, column);
        }
    }

    public string GetHighWaterMark(int itemID)
    {
        var itemEntity = GetItemEntity(itemID);

        return GetHighWaterMark(itemEntity.Source.Name, itemEntity.Name, itemEntity.HwmColumn);
    }

    /// <summary>
    /// A null list falls back to the unfiltered overload, while an empty list reaches the filtered
    /// one, which then queries without a WHERE clause.
    /// </summary>
    public string GetHighWaterMark(int itemID, List<HwmFilterDto>? hwmFilters)
    {
        var itemEntity = GetItemEntity(itemID);

        return hwmFilters != null ?
            GetHighWaterMark(itemEntity.Source.Name, itemEntity.Name, itemEntity.HwmColumn, hwmFilters) :
            GetHighWaterMark(itemEntity.Source.Name, itemEntity.Name, itemEntity.HwmColumn);
    }

    public int GetRowCountAtMaxHighWaterMark(int itemID)
    {
        var itemEntity = GetItemEntity(itemID);
        var hwmValue = GetHighWaterMark(itemEntity.Source.Name, itemEntity.Name, itemEntity.HwmColumn, false);

        return QueryRowCountAtMaxHwm(itemEntity, hwmValue);
    }

    public int GetRowCountAtMaxHighWaterMark(int itemID, List<HwmFilterDto>? hwmFilters)
    {
        var itemEntity = GetItemEntity(itemID);
        var hwmValue = hwmFilters != null ?
                GetHighWaterMark(itemEntity.Source.Name, itemEntity.Name, itemEntity.HwmColumn, hwmFilters, false) :
                GetHighWaterMark(itemEntity.Source.Name, itemEntity.Name, itemEntity.HwmColumn, false);

        return hwmFilters != null ?
            QueryRowCountAtMaxHwmFiltered(itemEntity, hwmValue, hwmFilters) :
            QueryRowCountAtMaxHwm(itemEntity, hwmValue);
    }

    public Column SetupHwmColumnForSqlQuery(string sourceName, string itemName, string hwmColumnName)
    {
        var column = GetHwmColumn(sourceName, itemName, hwmColumnName);

        return column ?? throw new NotFoundException("An item with name " + itemName + " with source " + sourceName + " containing column " + hwmColumnName + " could not be found.");
    }

    private string QueryHwmValue(bool quoteDateHwm, string quotedHwmColumnName, string quotedTableName, Column column, 
        string? hwmFilterClause = null, SqlParameter[]? sqlParameters = null)
    {
        string? hwm = null;

        // MAX over an empty or fully filtered table yields NULL, which leaves hwm null in the date
        // branch.
        var queryString = $"SELECT MAX(" + quotedHwmColumnName + ") FROM sync." + quotedTableName;
        queryString = hwmFilterClause != null ? queryString + hwmFilterClause : queryString;
       
        try
        {
            // A stored 2015-01-01 12:12:12 becomes 2015-01-01T12:12:12.000, and
            // '2015-01-01T12:12:12.000' when quoteDateHwm is true.
            if (Dorlavex.Sync.Client.Utilities.DataTypeIsDate(column.Type))
            {
                DateTime? hwmValue = SyncSqlConnectionCache.WrappedSqlConnection.NullableDateTime(queryString, sqlParameters: sqlParameters);
  
                // Explicitly set the format of the string to throw away timezones offsets (which affect the query)
                if (hwmValue != null)
                    hwm = hwmValue.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

                if (hwm != null && quoteDateHwm)
                {
                    // Date-times in the MDS should have apostrophes around them (e.g. '2015-01-01 12:12:12.000000')
                    hwm = "'" + hwm + "'";
                }
            }
            else
            {
                hwm = SyncSqlConnectionCache.WrappedSqlConnection.StringOrDefault(queryString, sqlParameters: sqlParameters);
            }
        }
        catch (SqlExecutionException e)
        {
            // SQL execution errors surface as NotFoundException for Column, carrying the inner SQL
            // error when there is one and the wrapper otherwise.
            throw new NotFoundException(typeof(Column), e.InnerException ?? e);
        }

        return hwm;
    }

    private int QueryRowCountAtMaxHwm(EFItem item, string hwmValue)
    {
        var objectName = item.ObjectName.QuoteIdentifier();
        var hwmColumn = item.HwmColumn.QuoteIdentifier();
        var queryString = "SELECT COUNT(*) FROM sync." + objectName + " WHERE " + hwmColumn + " = @HwmValue";

        return SyncSqlConnectionCache.WrappedSqlConnection.Integer(queryString, new SqlParameter("@HwmValue", hwmValue));
    }

    private int QueryRowCountAtMaxHwmFiltered(EFItem item, string hwmValue, List<HwmFilterDto> hwmFilters)
    {
        var objectName = item.ObjectName.QuoteIdentifier();
        var hwmColumn = item.HwmColumn.QuoteIdentifier();
        var queryString = "SELECT COUNT(*) FROM sync." + objectName + " WHERE " + hwmColumn + " = @HwmValue";
        var sqlParameters = new List<SqlParameter> { new SqlParameter("@HwmValue", hwmValue) };

        // Null filters are skipped, as in the high water mark query.
        for (var i = 0; i < hwmFilters.Count; i++)
        {
            if (hwmFilters[i] == null)
                continue;
            queryString += " AND " + hwmFilters[i].SelectedHwmFilter.QuoteIdentifier() + " = @hwmFilter" + i;
            sqlParameters.Add(new SqlParameter("@hwmFilter" + i, hwmFilters[i].HwmFilterValue));
        }

        return SyncSqlConnectionCache.WrappedSqlConnection.Integer(queryString, sqlParameters.ToArray());
    }

    /// <summary>
    /// Returns null when no item matches both names or the item has no such column, and
    /// SingleOrDefault throws if more than one matches.
    /// </summary>
    private Column? GetHwmColumn(string sourceName, string itemName, string hwmColumnName)
    {
        var itemEntity = SyncEntities.EFItems
            .SingleOrDefault(item => item.Name.Equals(itemName) && item.Source.Name.Equals(sourceName));

        if (itemEntity == null)
        {
            return null;
        }

        var columnEntity = itemEntity.Columns
            .SingleOrDefault(col => col.Name.Equals(hwmColumnName));

        return columnEntity;
    }

    private EFItem GetItemEntity(int itemID)
    {
        var entity = SyncEntities.EFItems.Find(itemID);

        // Find looks up by primary key, and a missing ID throws NotFoundException naming ItemDto
        // and the ID.
        return entity ?? throw new NotFoundException(typeof(ItemDto), itemID.ToString());
    }
}
