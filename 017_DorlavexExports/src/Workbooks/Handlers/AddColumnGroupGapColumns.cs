/*
 * Inserts narrow, grey-bordered gap columns into an exported worksheet to separate column groups.
 * With a matrix layout it scans the merged cells of row 1 and puts a gap before every merged
 * header that does not start at column 1. Otherwise it puts one gap after the leading property
 * columns. No gap is added when there are no column groups and at least one column is not a
 * property.
 */
using Dorlavex.Exports.Colours;
using Dorlavex.Models.ProcessedQueryResult;
using Shared.CQS;
using Syncfusion.XlsIO;
using System.Linq;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class AddColumnGroupGapColumns : ICommandHandler<AddColumnGroupGapColumnsCommand>
	{
		public void Handle(AddColumnGroupGapColumnsCommand command)
		{
			// Gaps are skipped only when there are no column groups and some column is not a
			// property. With no column groups and only property columns, a gap is still added.
			bool shouldAddGap = true;

			if (!command.HasColumnGroups)
			{
				if (command.Columns.Any(c => !c.IsProperty))
				{
					shouldAddGap = false;
				}
			}

			if (shouldAddGap)
			{
				if (command.HasMatrix)
				{
					int i = 1;
					// UsedRange.LastColumn is read again on each pass, so the bound grows as gap
					// columns are inserted.
					while (i <= command.CurrentSheet.UsedRange.LastColumn)
					{
						IRange range = command.CurrentSheet[1, i];
						if (!range.IsMerged)
						{
							i++;
							continue;
						}

						IRange merged = range.MergeArea;
						// A merged header starting at column 1 gets no gap in front of it, so no
						// gap column ever becomes the sheet's first column.
						if (i != 1)
						{
							AddGapColumn(command, i);
							// The +2 steps past both the merge area and the gap column just
							// inserted in front of it. This means each group is handled once and
							// its gap is never rescanned as a new header.
							i = merged.LastColumn + 2;
						}
						else
						{
							i = (merged.LastColumn + 1);
						}
					}
				}
				else
				{
					// The left gap requires a gap to be inserted after the properties.
					int firstNonPropertyColumn = command.Columns.TakeWhile(c => c.IsProperty).Count() + 1; // +1 for index offset by csv

					// With two leading property columns, TakeWhile counts 2 and the gap goes in at
					// column 3, pushing the first value column to 4.
					AddGapColumn(command, firstNonPropertyColumn);
				}
			}
		}

		private static void AddGapColumn(AddColumnGroupGapColumnsCommand command, int columnIndex)
		{
			command.CurrentSheet.InsertColumn(columnIndex);

			// Columns is zero-based while InsertColumn is one-based, so index columnIndex - 1 is
			// the column that was just inserted.
			var gapColumn = command.CurrentSheet.Columns[columnIndex - 1];
			gapColumn.ColumnWidth = 3;

			// Insert left gap beneath the column group header
			var range = command.CurrentSheet.Range[3, columnIndex, gapColumn.LastRow, columnIndex];

			// The borders start at row 3, so the two rows above the gap keep the header's own
			// formatting.
			range.Borders[ExcelBordersIndex.EdgeLeft].ColorRGB = FinancialStatementsColours.GreyG3.ColorValue;
			range.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
			range.Borders[ExcelBordersIndex.EdgeRight].ColorRGB = FinancialStatementsColours.GreyG3.ColorValue;
			range.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
		}
	}
}
