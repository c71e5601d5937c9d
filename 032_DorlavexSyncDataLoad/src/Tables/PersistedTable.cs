/*
 * Defines a persisted table named after an item's source and name, deriving its column types from
 * the item's columns. ColumnDefinitionsForTableCreation walks the session columns given at
 * construction and overrides their types from matching item columns. ApplyOptimisedColumnLengths
 * rewrites item column types in place, and both column views read Item.Columns on each access, so
 * later reads reflect the new lengths.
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
    public class PersistedTable : TableDefinition, IPersistedTable
    {
        /// <summary>
        /// Without session columns, ColumnDefinitionsForTableCreation throws
        /// InvalidOperationException; the other constructor requires them and rejects null.
        /// </summary>
        public PersistedTable(IItemEntity item, bool incrementalByKeyIndexing, DataCompressionType dataCompressionType)
            : base(item, incrementalByKeyIndexing, dataCompressionType)
        {
        }

        public PersistedTable(IItemEntity item, bool incrementalByKeyIndexing, DataCompressionType dataCompressionType, IReadOnlyList<IColumnContract> sessionColumns)
            : base(item, incrementalByKeyIndexing, dataCompressionType)
        {
            SessionColumns = sessionColumns ?? throw new ArgumentNullException(nameof(sessionColumns));
        }

        private IReadOnlyList<IColumnContract> SessionColumns { get; }

        /// <summary>
        /// A non-blank user-defined type replaces the item column's own type.
        /// </summary>
        public override List<(string ColumnName, string DbDataType)> DataColumns => GetDataColumns(Item.Columns.Select(ApplyUserDefinedTypeToColumn));

        /// <summary>
        /// Returns a new ColumnDto instead of editing the item column, so reading DataColumns
        /// leaves Item.Columns unchanged.
        /// </summary>
        private static IColumnContract ApplyUserDefinedTypeToColumn(Column columnDefinition)
        {
            return new ColumnDto
            {
                Name = columnDefinition.Name,
                Type = string.IsNullOrWhiteSpace(columnDefinition.UserDefinedType) ? columnDefinition.Type : columnDefinition.UserDefinedType
            };
        }

        /// <summary>
        /// Get the columns to be used during table creation. Used with dprep session data, and includes the session ID and ID columns within it.
        /// </summary>
        /// <remarks>
        /// Just 'DataColumns' but with the optimised datatypes applied
        /// </remarks>
        public override List<(string ColumnName, string ColumnDefinition)> ColumnDefinitionsForTableCreation
        {
            get
            {
                if (SessionColumns == null)
                {
                    throw new InvalidOperationException("Instance is not constructed with known Session columns.");
                }

                IEnumerable<IColumnContract> ApplyOptimisedDataTypesToSessionColumns()
                {
                    // Both maps ignore case when matching session names; item columns whose names
                    // differ only by case make ToDictionary throw.
                    var optimisedColumnNameToDataTypeMap = Item.Columns.ToDictionary(c => c.Name, c => c.Type, StringComparer.OrdinalIgnoreCase);
                    var columnNameToUserDefinedTypeMap = Item.Columns.ToDictionary(c => c.Name, c => c.UserDefinedType, StringComparer.OrdinalIgnoreCase);

                    // Per session column, a non-blank user-defined type wins, then the item's own
                    // type, then the session column's type, e.g. session "Qty" of "U" with item
                    // type "N0" and no user type becomes "N0". Session columns unknown to the item
                    // keep their type, and item columns absent from the session are left out.
                    return SessionColumns.Select(sc =>
                    {
                        // A missing name leaves the out value null, which the blank checks below
                        // treat as absent.
                        optimisedColumnNameToDataTypeMap.TryGetValue(sc.Name, out var optimisedDataType);
                        columnNameToUserDefinedTypeMap.TryGetValue(sc.Name, out var userDefinedDataType);
                        string columnType;
                        if (!string.IsNullOrWhiteSpace(userDefinedDataType))
                        {
                            columnType = userDefinedDataType;
                        }
                        else if (!string.IsNullOrWhiteSpace(optimisedDataType))
                        {
                            columnType = optimisedDataType;
                        }
                        else
                        {
                            columnType = sc.Type;
                        }
                        return new ColumnDto
                        {
                            Name = sc.Name,
                            Type = columnType
                        };
                    });
                }

                return GetDataColumns(ApplyOptimisedDataTypesToSessionColumns());
            }
        }
        public override string QuotedSchemaAndTableName => Schema.QuoteIdentifier() + "." + TableName.QuoteIdentifier();
        /// <summary>
        /// Source "Sales" and item "Orders" give "Sales_Orders".
        /// </summary>
        public override string TableName => $"{Item.Source.Name}_{Item.Name}";

        public void ApplyOptimisedColumnLengths(List<(string columnName, int maxLength)> optimisedColumns)
        {
            // Lookup by name here is case-sensitive, unlike the maps above, and duplicate names in
            // the input throw from ToDictionary.
            var optimisedColumnLengthsDict = optimisedColumns.ToDictionary(column => column.columnName, column => column.maxLength);
            foreach (var column in Item.Columns.Where(col => optimisedColumnLengthsDict.Keys.Contains(col.Name)))
            {
                // Only the first character of the type code is kept and the new length appended,
                // e.g. "U255" with 40 becomes "U40"; the user-defined type is rewritten when set,
                // otherwise Type.
                var newMaxLength = optimisedColumnLengthsDict[column.Name];
                if (!string.IsNullOrWhiteSpace(column.UserDefinedType))
                {
                    var columnContractType = column.UserDefinedType.Substring(0, 1);
                    column.UserDefinedType = $"{columnContractType}{newMaxLength}";
                }
                else
                {
                    var columnContractType = column.Type.Substring(0, 1);
                    column.Type = $"{columnContractType}{newMaxLength}";
                }
            }
        }
    }
}
