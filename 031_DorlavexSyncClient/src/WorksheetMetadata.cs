/*
 * Opens a workbook once in the constructor to record one sheet's name and the runtime type of each
 * cell in its first data row; every property is fixed afterwards. A null path skips reading,
 * leaving an empty name and an empty type list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Sync.Client
{
    public class WorksheetMetadata
    {
        public WorksheetMetadata(string workbookPath, int sheetNumber, bool hasHeaderRow)
        {
            HasHeaderRow = hasHeaderRow;
            SheetNumber = sheetNumber;
            WorkbookPath = workbookPath;
            SheetName = "";

            ColumnTypes = new List<Type>();

            if (workbookPath != null)
            {
                using (var reader = new ExcelReader(WorkbookPath))
                {
                    reader.LoadSheet(SheetNumber, hasHeaderRow: HasHeaderRow);
                    SheetName = reader.CurrentSheetName;

                    // The header row is skipped when present, so types come from real data.
                    var firstRow = reader.Skip(HasHeaderRow ? 1 : 0).Take(1).SingleOrDefault();
                    // A sheet with no data row gets one null type per column; otherwise each
                    // cell's type is taken, with null for an empty cell.
                    ColumnTypes = firstRow == null
                        ? Enumerable.Range(0, reader.CurrentSheetColumnCount).Select(i => (Type)null).ToList()
                        : firstRow.Select(c => c?.GetType()).ToList();
                }
            }
        }

        public IList<Type> ColumnTypes { get; }
        public bool HasHeaderRow { get; }
        public string SheetName { get; }
        public int SheetNumber { get; }
        public string WorkbookPath { get; }
    }
}
