/*
 * A disposable reader that enumerates IExcelRow values and exposes the current sheet's position,
 * size and name. LoadSheet takes a sheet number and a header-row flag.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    public interface IExcelReader : IEnumerable<IExcelRow>, IDisposable
    {
        int CurrentRowNumber { get; }

        int CurrentSheetColumnCount { get; }

        bool CurrentSheetHasHeaderRow { get; }

        int CurrentSheetIndex { get; }

        string CurrentSheetName { get; }

        int CurrentSheetRowCount { get; }

        int SheetCount { get; }

        void LoadSheet(int sheetNumber, bool hasHeaderRow);
    }
}
