/*
 * Works out which worksheet columns of a financial statement export are deltas (value
 * differences), which are variance percentages, and which are ordinary columns. The constructor
 * picks one of two scans, depending on whether the query is a custom finance statement. Each scan
 * records, for every delta, the 1-based indexes of its base and comparison columns. Columns that
 * are neither kind become standard columns. The query methods then answer by column index, so
 * callers must use the same 1-based numbering as the visible column list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.Models.ProcessedQueryResult;
using static Dorlavex.Models.TableResult;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.QueryModels;

namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
	internal class FinanceMetadata
	{
		protected List<DeltaColumn> DeltaColumns { get; }
		protected List<DeltaColumn> DeltaVarianceColumns { get; }
		/// <summary>
		/// Holds 1-based indexes of every visible column that is in neither delta list; it is
		/// filled once in the constructor.
		/// </summary>
		protected List<int> StandardColumnIndexes { get; set; }

		public FinanceMetadata(IList<IColumn> visibleColumns, QueryXml queryXml)
		{
			if (!queryXml.IsFinanceCustom())
			{
				(DeltaColumns, DeltaVarianceColumns) = GetDeltaMetadata(visibleColumns, queryXml);
			}
			else
			{
				(DeltaColumns, DeltaVarianceColumns) = GetCustomColumnDeltaMetadata(visibleColumns, queryXml);
			}

			// Deferred query over both delta lists, read by each Contains check below.
			var deltaColumnIndexes = DeltaColumns.Concat(DeltaVarianceColumns).Select(c => c.ColumnIndex);
			// Example: four visible columns with a delta at 3 and a variance percent at 4 give
			// standard indexes [1, 2].
			StandardColumnIndexes = visibleColumns.Select((_, index) => index + 1).Where(i => !deltaColumnIndexes.Contains(i)).ToList();
		}

		/// <summary>
		/// Single throws when the index is not a delta column, so callers should check
		/// IsDeltaColumn first.
		/// </summary>
		public DeltaColumn GetDeltaColumn(int columnIndex) => DeltaColumns.Single(c => c.ColumnIndex == columnIndex);
		public DeltaColumn GetDeltaVarianceColumn(int columnIndex) => DeltaVarianceColumns.Single(c => c.ColumnIndex == columnIndex);
		public IList<DeltaColumn> GetDeltaVarianceColumns() => DeltaVarianceColumns;
		public bool IsDeltaColumn(int columnIndex) => DeltaColumns.Any(c => c.ColumnIndex == columnIndex);
		public bool IsDeltaVarianceColumn(int columnIndex) => DeltaVarianceColumns.Any(c => c.ColumnIndex == columnIndex);
		public bool IsStandardColumn(int columnIndex) => StandardColumnIndexes.Contains(columnIndex);

		/// <summary>
		/// Scans columns left to right, so a delta's comparison index is the most recent "current"
		/// column seen before it, or 0 if none came earlier.
		/// </summary>
		private static (List<DeltaColumn> DeltaColumns, List<DeltaColumn> DeltaVarianceColumns) GetDeltaMetadata(IList<IColumn> visibleColumns, QueryXml queryXml)
		{
			var currentMomentIndex = 0;
			var calculatedColumnMetadata = new List<DeltaColumn>();
			var varianceColumnMetadata = new List<DeltaColumn>();

			foreach (var column in visibleColumns)
			{
				var columnIndex = (visibleColumns.IndexOf(column) + 1);
				// The moment is the last non-empty segment of the name split on "|".
				var columnMoment = column.Name.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Last();
				if (columnMoment == "Current" || column.Title == queryXml.View.Stream)
				{
					currentMomentIndex = columnIndex;
				}

				// A percent variance is handled before the value deltas are complete, so it
				// depends on the column directly to its left already being recorded.
				if (column is MeasureColumn measureColumn && measureColumn.IsVariance)
				{
					if (measureColumn.IsVariancePercent)
					{
						// Requires the value delta to sit immediately left of the percent column;
						// otherwise Single throws. The percent column copies that delta's base and
						// comparison indexes.
						var calculationColumn = calculatedColumnMetadata.Single(c => c.ColumnIndex == columnIndex - 1);

						varianceColumnMetadata.Add(new DeltaColumn
						{
							ColumnIndex = columnIndex,
							ComparisonColumnIndex = calculationColumn.ComparisonColumnIndex,
							BaseColumnIndex = calculationColumn.BaseColumnIndex,
							ShowFormula = true
						});
					}
					else
					{
						// Example: moment "Δ Budget" becomes "Budget", and the base is the column
						// in the same group whose last name segment is "Budget". Zero or several
						// matches throw.
						var baseColumnName = columnMoment.Replace("Δ", "").TrimStart();
						var baseColumn = visibleColumns.Single(c => c.Group == column.Group && c.Name.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Last() == baseColumnName);
						var baseColumnIndex = visibleColumns.IndexOf(baseColumn) + 1;

						calculatedColumnMetadata.Add(new DeltaColumn
						{
							ColumnIndex = columnIndex,
							ComparisonColumnIndex = currentMomentIndex,
							BaseColumnIndex = baseColumnIndex,
							ShowFormula = true
						});
					}
				}
			}

			return (calculatedColumnMetadata, varianceColumnMetadata);
		}

		/// <summary>
		/// Custom statements name their variance columns after a financial statement column
		/// heading, whose expression yields the base and comparison column names.
		/// </summary>
		private static (List<DeltaColumn> DeltaColumns, List<DeltaColumn> DeltaVarianceColumns) GetCustomColumnDeltaMetadata(IList<IColumn> visibleColumns, QueryXml queryXml)
		{
			var deltaColumnMetadata = new List<DeltaColumn>();
			var deltaVarianceColumnMetadata = new List<DeltaColumn>();

			foreach (var column in visibleColumns)
			{
				if (column is MeasureColumn measureColumn && measureColumn.IsVariance)
				{
					var columnIndex = visibleColumns.IndexOf(column) + 1;
					var financialColumnName = measureColumn.IsVariancePercent ? VariancePercentCustomColumnToName(column) : VarianceValueCustomColumnToName(column);

					var financialStatementColumn = queryXml.View.FinancialStatement.Columns.Single(c => c.Heading == financialColumnName);
					var (baseColumnName, comparisonColumnName) = CustomVarianceColumns.GetBaseAndComparisonColumnNames(queryXml, financialStatementColumn.Expression);

					DeltaColumn columnMetadata;
					// If either source column is hidden, it is absent from the sheet, so only the
					// index is kept and ShowFormula is false, leaving base and comparison at 0.
					if (IsCustomColumnHidden(queryXml, baseColumnName) || IsCustomColumnHidden(queryXml, comparisonColumnName))
					{
						columnMetadata = new DeltaColumn { ColumnIndex = columnIndex, ShowFormula = false };
					}
					else
					{
						// Matches the full column name within the same group; unlike the standard
						// path, it does not split on "|".
						var baseColumn = visibleColumns.Single(c => c.Group == column.Group && c.Name == baseColumnName);
						var comparisonColumn = visibleColumns.Single(c => c.Group == column.Group && c.Name == comparisonColumnName);

						columnMetadata = new DeltaColumn
						{
							ColumnIndex = columnIndex,
							BaseColumnIndex = visibleColumns.IndexOf(baseColumn) + 1,
							ComparisonColumnIndex = visibleColumns.IndexOf(comparisonColumn) + 1,
							ShowFormula = true
						};
					}

					if (measureColumn.IsVariancePercent)
					{
						deltaVarianceColumnMetadata.Add(columnMetadata);
					}
					else
					{
						deltaColumnMetadata.Add(columnMetadata);
					}
				}
			}

			return (deltaColumnMetadata, deltaVarianceColumnMetadata);
		}

		private static bool IsCustomColumnHidden(QueryXml queryXml, string columnName)
		{
			return queryXml.View.FinancialStatement.Columns.Any(c => c.Hide && c.Heading == columnName);
		}

		private static string VariancePercentCustomColumnToName(IColumn column)
		{
			// Strips a trailing " Variance %", e.g. "Margin Variance %" becomes "Margin".
			return Regex.Replace(column.Name, " Variance %$", string.Empty);
		}

		private static string VarianceValueCustomColumnToName(IColumn column)
		{
			// Strips a leading "Δ ", e.g. "Δ Margin" becomes "Margin".
			return Regex.Replace(column.Name, "^Δ ", string.Empty);
		}

		internal class Column
		{
			public int ColumnIndex { get; set; }
		}

		/// <summary>
		/// Base and comparison are 1-based sheet column indexes; ShowFormula tells callers whether
		/// both sources are present.
		/// </summary>
		internal class DeltaColumn : Column
		{
			public int BaseColumnIndex { get; set; }
			public int ComparisonColumnIndex { get; set; }
			public bool ShowFormula { get; set; }
		}
	}
}
