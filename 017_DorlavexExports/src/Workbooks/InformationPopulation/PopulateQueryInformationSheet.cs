using Dorlavex.Exports.Information;
using Shared.CQS;
using Syncfusion.XlsIO;
using static Dorlavex.Exports.Workbooks.InformationPopulation.SpreadsheetInformationPopulation;

namespace Dorlavex.Exports.Workbooks.InformationPopulation
{
	/// <summary>
	/// Writes title/value rows in columns one and two, one row per value.
	/// </summary>
	internal class PopulateQueryInformationSheet : ICommandHandler<PopulateQueryInformationSheetCommand>
	{
		private const int KeyColumnIndex = 1;

		private const int ValueColumnIndex = 2;

		public void Handle(PopulateQueryInformationSheetCommand command)
		{
			// It's easier to think in terms of 2-dimensional layouts of data,
			// so having 1 for the starting index is more succinct when dealing with dimensions,
			// as it eliminates the off-by-1 errors that having 0 for the starting index.
			int rowCounter = 1;

			foreach (QueryInformationPoint queryInformationSet in command.QueryInformation)
			{
				// The title shares a row with the first value; a set with no values gets its title
				// overwritten by the next set.
				OutputValue(command.Worksheet, rowCounter, KeyColumnIndex, queryInformationSet.Title);

				foreach (string value in queryInformationSet.Values)
				{
					OutputValue(command.Worksheet, rowCounter, ValueColumnIndex, value);

					if (!string.IsNullOrWhiteSpace(queryInformationSet.NumberFormat))
					{
						command.Worksheet[rowCounter, ValueColumnIndex].NumberFormat = queryInformationSet.NumberFormat;
					}

					rowCounter++;
				}
			}

			// The legend titles should be bold
			SetTheWholeColumnToBeBold(command.Worksheet, KeyColumnIndex);
		}

		private void SetTheWholeColumnToBeBold(IWorksheet worksheet, int columnIndex)
		{
			// Spans row one to the last used row, so values sharing a title also keep rows
			// aligned.
			worksheet[1, columnIndex, worksheet.UsedRange.LastRow, columnIndex].CellStyle.Font.Bold = true;
		}
	}
}
