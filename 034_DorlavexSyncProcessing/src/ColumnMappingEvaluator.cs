/*
 * Decides whether an item's stored column definitions have drifted from the real columns of its
 * table in the sync schema. It compares both sets of column names, ignoring case and the reserved
 * names, then compares each column's type after whitespace is removed. It returns true at the
 * first difference it finds, and logs a warning only when the names differ.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.Constants.Sync;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.Entities;

using NLog;
using Shared.ContextHelpers;
using Shared.Extensions;

namespace Dorlavex.Sync.Processing
{
	public class ColumnMappingEvaluator : IColumnMappingEvaluator
	{
		private readonly IDbSet<EFItem> Items;
		private readonly IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory;
		

		public ColumnMappingEvaluator(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory, IDbSet<EFItem> items)
		{

			SyncSqlConnectionFactory = syncSqlConnectionFactory;
			Items = items;
		}
		
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public bool ItemHasUnprocessedColumnMappings(int itemID)
		{
			// The item's Columns feed both the lazy name-and-type sequence and the name set below.
			// The sequence is only enumerated in the final loop.
			var item = Items.FindOrThrowNotFound(itemID);

			var definedColumns = item.Columns.Select(column =>
			{
				// A non-blank UserDefinedType takes the place of the column's base Type before it
				// is converted to its SQL form.
				var typeBasedOnItem = string.IsNullOrWhiteSpace(column.UserDefinedType) ? column.Type : column.UserDefinedType;
				var transformedColumnType = ColumnContractUtilities.TransformDataTypeToSQL(typeBasedOnItem);

				return (name: column.Name, type: transformedColumnType);
			});

			var definedColumnNames = new HashSet<string>(item.Columns.Select(column => column.Name));

			var tableName = item.ObjectName;

			using (var connection = SyncSqlConnectionFactory.CreateSqlConnection())
			{
				
				// The dictionary ignores case, so "Amount" in the definitions finds "AMOUNT" in
				// the table.
				var columnNamesWithType = connection.GetColumnNamesWithType(tableName, "sync").ToDictionary(column => column.name, column => column.type, StringComparer.OrdinalIgnoreCase);

				var tableColumns = new HashSet<string>(columnNamesWithType.Select(columnNameWithType => columnNameWithType.Key));

				var definedColumnNamesNotInTable = definedColumnNames.Except(tableColumns, StringComparer.OrdinalIgnoreCase);
				if (definedColumnNamesNotInTable.Any())
				{
					Logger.Warn("The columns {columnNames} are defined for item {itemID} but are not present in table {tableName}", string.Join(", ", definedColumnNamesNotInTable), itemID, tableName);
					return true;
				}

				// Reserved columns that exist only in the table are not counted as undefined.
				var tableColumnsNotDefined = tableColumns.Except(definedColumnNames, StringComparer.OrdinalIgnoreCase).Except(Dorlavex.Constants.Sync.Constants.RESERVED_COLUMN_NAMES, StringComparer.OrdinalIgnoreCase);

				if (tableColumnsNotDefined.Any())
				{
					Logger.Warn("The columns {columnNames} are present in table {tableName} but are not defined for item {itemID}.", string.Join(", ", tableColumnsNotDefined), tableName, itemID);
					return true;
				}

				foreach (var definedColumn in definedColumns)
				{
					// This lookup cannot miss, because the check above has already returned for
					// any defined name absent from the table.
					var actualColumnType = columnNamesWithType[definedColumn.name];
					var expectedColumnType = definedColumn.type;

					// Removing whitespace makes "decimal(18, 2)" equal "decimal(18,2)". A type
					// mismatch returns true without any log entry.
					if (!string.Equals(
						Regex.Replace(actualColumnType, @"\s", ""),
						Regex.Replace(expectedColumnType, @"\s", ""),
						StringComparison.InvariantCultureIgnoreCase
					))
					{
						return true;
					}
				}

				// Reached only when the name sets match both ways and every defined type matches
				// its table column.
				return false;
			}
		}
	}
}
