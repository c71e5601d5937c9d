/*
 * Describes the session's local temporary table (the "#" prefix in SQL Server), named from the
 * item's source and name. Its columns are the session columns, with types overridden by the item's
 * user-defined types where these are set, then mapped to SQL types by the base class. Table
 * creation adds a clustered identity row number, which the data-column list leaves out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants.ETL;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.Extensions;

namespace Dorlavex.Sync.DataLoad.Tables
{
    public class TempTable : TableDefinition, ITempTable
    {
        private const string TABLE_PREFIX = "#temp_";


        public TempTable(IItemEntity item, IReadOnlyList<IColumnContract> sessionColumns, bool incrementalByKeyIndexing, DataCompressionType dataCompressionType) :
            base(item, incrementalByKeyIndexing, dataCompressionType)
        {
            SessionColumns = sessionColumns ?? throw new ArgumentNullException(nameof(sessionColumns));
        }

        public override List<(string ColumnName, string DbDataType)> DataColumns
        {
            get { return GetDataColumns(GetTempTableColumns(SessionColumns)); }
        }

        public override List<(string ColumnName, string ColumnDefinition)> ColumnDefinitionsForTableCreation
        {
            get
            {
                var columns = GetDataColumns(GetTempTableColumns(SessionColumns));
                // Compression is written into the clause by the ETL enum's name; each read of this
                // property or of DataColumns rebuilds the lists.
                columns.Add(("SyncRowNumber", $@"int not null identity(1,1) primary key clustered with (data_compression = {DataCompressionType})"));
                return columns;
            }
        }

        public override string QuotedSchemaAndTableName => TableName.QuoteIdentifier() ?? @"";
        /// <summary>
        /// For example, source "Erp" and item "Orders" give "#temp_Erp_Orders".
        /// </summary>
        public override string TableName => $"{TABLE_PREFIX}{Item.Source.Name}_{Item.Name}";

        private IReadOnlyList<IColumnContract> SessionColumns { get; }

        private IEnumerable<IColumnContract> GetTempTableColumns(IEnumerable<IColumnContract> sessionColumns)
        {
            return sessionColumns.Select(GetTempTableColumn);
        }

        private IColumnContract GetTempTableColumn(IColumnContract sessionColumn)
        {
            // Takes the first item column with the same name, ignoring case; with no match, the
            // session column's own type is kept.
            var userDefinedTypeColumn = Item.Columns.FirstOrDefault(e => e.Name.CaseInsensitiveEquals(sessionColumn.Name));
            return new ColumnDto() {Name = sessionColumn.Name, Type = GetTempTableType(userDefinedTypeColumn, sessionColumn)};
        }

        private static string GetTempTableType(Column userDefinedTypeColumn, IColumnContract fallbackColumn)
        {
            if (string.IsNullOrWhiteSpace(userDefinedTypeColumn?.UserDefinedType))
            {
                // Use column type originally provided by Dorlavex.Sync
                return fallbackColumn.Type;
            }

            // && binds tighter than ||: any value starting with "T" becomes "T", and any starting
            // with "U" except exactly "UI" becomes "U". So "T5" gives "T", "UC" gives "U", and
            // "UI" falls through unchanged.
            if (userDefinedTypeColumn.UserDefinedType.StartsWith("T") || (userDefinedTypeColumn.UserDefinedType.StartsWith("U")) && userDefinedTypeColumn.UserDefinedType != "UI")
            {
                // UserDefinedType values T0 - Tz and UC - Uz are timezone-unaware DateTime where z = single character timezone indicator.
                // UI = integer.
                // Therefore extact only first letter to indicate data type
                return userDefinedTypeColumn.UserDefinedType.Substring(0, 1);
            }

            // Otherwise the only valid part of a UserDefinedType is the data type.
            return userDefinedTypeColumn.UserDefinedType;
        }
    }
}
