/*
 * Writes the header cells for one column of an exported statement sheet. Handle finds the column's
 * 1-based position in the visible list and adds a column to the sheet if needed. It then writes
 * the header rows from the top: an optional group row, the title row, and an optional subtitle
 * row. Group and title cells are merged with the cell to their left when the two cells belong
 * together. Styling is fixed to Arial 10, and for PDF output each header row also gets the shared
 * row height.
 */
using System.Collections.Generic;
using Dorlavex.Exports.Workbooks.FinancialStatements;
using Dorlavex.Exports.Workbooks.InformationPopulation;
using Dorlavex.Models.ProcessedQueryResult;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;
using Shared.CQS;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class AddColumn : ICommandHandler<AddColumnCommand>
	{
		public void Handle(AddColumnCommand command)
		{
			int columnIndex = command.VisibleColumns.IndexOf(command.Column) + 1;
			// A column is inserted only when its index lies past the last used column of the
			// sheet.
			if (command.CurrentSheet.UsedRange.LastColumn < columnIndex)
			{
				command.CurrentSheet.InsertColumn(columnIndex);
			}

			// Header rows stack downward. With group and subtitle enabled, the group is in row 1,
			// the title in row 2 and the subtitle in row 3. Without a group, the title is in row
			// 1.
			int titleRowIndex = 1;
			if (command.IncludeGroup)
			{
				AddGroup(command.CurrentSheet, command.FileType, columnIndex, command.Column.Group, titleRowIndex);
				titleRowIndex++;
			}

			AddTitle(command.CurrentSheet, command.Column, command.QueryXml, titleRowIndex, columnIndex, command.FileType, command.VisibleColumns);
			titleRowIndex++;

			if (command.IncludeSubtitle)
			{
				AddSubTitle(command.CurrentSheet, command.Column, titleRowIndex, columnIndex, command.FileType);
			}
		}

		private void AddGroup(IWorksheet currentSheet, WorkbookExportFileType fileType, int columnIndex, string group, int rowIndex)
		{
			var previousColumnIndex = columnIndex - 1;

			currentSheet.AddText(rowIndex, columnIndex, group);
			AddCellStyle(currentSheet, rowIndex, columnIndex, fileType);

			// When neighbouring group cells hold the same text, they are merged. Because
			// MergeCells extends an existing merge, a run of columns in one group ends up as a
			// single block.
			if (columnIndex > 1)
			{
				var previousGroupCell = currentSheet[rowIndex, previousColumnIndex];

				if (!string.IsNullOrWhiteSpace(previousGroupCell.Value) &&
					previousGroupCell.Value == group)
				{
					MergeCells(currentSheet, rowIndex, previousColumnIndex, rowIndex, columnIndex);
				}
			}
		}

		private void AddTitle(IWorksheet currentSheet, IColumn column, QueryXml queryXml, int titleRowIndex, int columnIndex, WorkbookExportFileType fileType, IList<IColumn> columns)
		{
			string titleValue = column.Title;
			if (column is MeasureColumn measureColumn)
			{
				if (queryXml.IsFinanceCustom() && measureColumn.IsVariance)
				{
					// Custom finance variance titles show the bare heading, without the "Δ "
					// prefix or " Variance %" suffix.
					titleValue = measureColumn.IsVariancePercent ? WorkBookExporter_FinanceShared.VariancePercentCustomColumnToName(column) : WorkBookExporter_FinanceShared.VarianceValueCustomColumnToName(column);
				}
			}

			if (queryXml.IsNesting())
			{
				titleValue = column.Group + " " + titleValue;
			}

			// For trial balances, the moment name replaces any title built so far, including the
			// nesting group prefix. A subtitle is still appended afterwards.
			if (queryXml.IsTrialBalance() && column is MeasureColumn trialBalanceColumn)
			{
				titleValue = trialBalanceColumn.MomentName;
			}

			if (!string.IsNullOrWhiteSpace(column.Subtitle))
			{
				titleValue += System.Environment.NewLine + column.Subtitle;
			}

			currentSheet[titleRowIndex, columnIndex].CellStyle.Font.FontName = "Arial";
			currentSheet[titleRowIndex, columnIndex].CellStyle.Font.Size = 10;
			currentSheet[titleRowIndex, columnIndex].VerticalAlignment = ExcelVAlign.VAlignCenter;
			currentSheet[titleRowIndex, columnIndex].IndentLevel = 1;
			if (fileType == WorkbookExportFileType.PDF)
			{
				currentSheet[titleRowIndex, columnIndex].RowHeight = WorkbookExporter.ROW_HEIGHT;
			}

			currentSheet.AddText(titleRowIndex, columnIndex, titleValue);
			currentSheet[titleRowIndex, columnIndex].CellStyle.Font.Bold = true;
			if (column.DataType == "Number")
			{
				currentSheet[titleRowIndex, columnIndex].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
			}

			if (columnIndex > 1 && !string.IsNullOrWhiteSpace(column.AppendTo))
			{
				// Because columnIndex is 1-based, columnIndex - 2 is the zero-based position of
				// the column to the left.
				var previousColumn = columns[columnIndex-2];
				if (column.AppendTo == previousColumn.ID)
				{
					MergeCells(currentSheet, titleRowIndex, columnIndex - 1, titleRowIndex, columnIndex);
				}
			}
		}

		private void AddSubTitle(IWorksheet currentSheet, IColumn column, int subTitleRowIndex, int columnIndex, WorkbookExportFileType fileType)
		{
			// Non-measure columns get an empty subtitle, but the cell is still styled so the row
			// looks uniform.
			var subTitleValue = "";
			if (column is MeasureColumn measureColumn)
			{
				subTitleValue = measureColumn.MomentName;
			}

			currentSheet[subTitleRowIndex, columnIndex].CellStyle.Font.FontName = "Arial";
			currentSheet[subTitleRowIndex, columnIndex].CellStyle.Font.Size = 10;
			currentSheet[subTitleRowIndex, columnIndex].VerticalAlignment = ExcelVAlign.VAlignCenter;
			currentSheet[subTitleRowIndex, columnIndex].HorizontalAlignment = ExcelHAlign.HAlignRight;
			currentSheet[subTitleRowIndex, columnIndex].IndentLevel = 1;
			if (fileType == WorkbookExportFileType.PDF)
			{
				currentSheet[subTitleRowIndex, columnIndex].RowHeight = WorkbookExporter.ROW_HEIGHT;
			}

			currentSheet.AddText(subTitleRowIndex, columnIndex, subTitleValue);
		}

		private void AddCellStyle(IWorksheet currentSheet, int groupRowIndex, int columnIndex, WorkbookExportFileType fileType)
		{
			var cell = currentSheet[groupRowIndex, columnIndex];
			cell.CellStyle.Font.FontName = "Arial";
			cell.CellStyle.Font.Size = 10;
			cell.CellStyle.Font.Bold = true;
			cell.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
			cell.CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			cell.VerticalAlignment = ExcelVAlign.VAlignCenter;
			if (fileType == WorkbookExportFileType.PDF)
			{
				cell.RowHeight = WorkbookExporter.ROW_HEIGHT;
			}
		}

		private void MergeCells(IWorksheet currentSheet, int startRow, int startColumn, int endRow, int endColumn)
		{
			new MergeCells().Handle(new MergeCellsCommand
			{
				CurrentSheet = currentSheet,
				StartRowIndex = startRow,
				StartColumnIndex = startColumn,
				EndRowIndex = endRow,
				EndColumnIndex = endColumn
			});
		}
	}
}
