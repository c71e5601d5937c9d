/*
 * Reads rows from a workbook through ExcelDataReader, one sheet at a time. LoadSheet rewinds to a
 * zero-based sheet and resets the row state. Enumerating reloads the current sheet and yields rows
 * until Read fails, each row an ExcelRow copy of the raw values. Only the file-path constructor
 * opens and owns a stream, and Dispose releases the reader and that stream once.
 */
using ExcelDataReader;
using Shared;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Dorlavex.Sync.Client
{
    public class ExcelReader : IExcelReader
    {
        public ExcelReader(string filePath)
        {
            OwnFileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            ExcelDataReader = ExcelReaderFactory.CreateReader(OwnFileStream);
        }
        /// <summary>
        /// The caller keeps the stream; OwnFileStream stays null, so this class never disposes that
        /// stream directly.
        /// </summary>
        public ExcelReader(FileStream fileStream)
            : this(ExcelReaderFactory.CreateReader(fileStream))
        {
        }

        /// <summary>
        /// 0 after LoadSheet and counted up on each successful read, so the first row is 1.
        /// </summary>
        public int CurrentRowNumber { get; private set; }

        public int CurrentSheetColumnCount => ExcelDataReader.FieldCount;

        public bool CurrentSheetHasHeaderRow { get; private set; }

        /// <summary>
        /// 'sheetNumber' is 0 based. 
        /// </summary>
        public int CurrentSheetIndex { get; private set; }

        public string CurrentSheetName => ExcelDataReader.Name;

        public int CurrentSheetRowCount => ExcelDataReader.RowCount;

        public int SheetCount => ExcelDataReader.ResultsCount;

        /// <summary>
        /// True after LoadSheet and whenever Read returns false; GetCurrentRow returns null while
        /// it is set.
        /// </summary>
        private bool CurrentSheetHasNoMoreRows { get; set; }

        private IExcelDataReader ExcelDataReader { get; }
        private FileStream OwnFileStream { get; }

        /// <summary>
        /// Wraps an existing reader without owning any file stream.
        /// </summary>
        public ExcelReader(IExcelDataReader excelDataReader)
        {
            ExcelDataReader = excelDataReader;
        }

        #region IDisposable

        /// <summary>
        /// Makes Dispose idempotent, so the reader and stream are released at most once.
        /// </summary>
        private bool _isDisposing;

        public void Dispose()
        {
            if (!_isDisposing)
            {
                _isDisposing = true;
                ExcelDataReader?.Dispose();
                OwnFileStream?.Dispose();
            }
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// Each enumeration reloads the current sheet, so iterating twice yields the same rows from
        /// the start; a null row ends it.
        /// </summary>
        public IEnumerator<IExcelRow> GetEnumerator()
       {
            LoadSheet(CurrentSheetIndex, CurrentSheetHasHeaderRow);

            while (true)
            {
                var excelRow = GetNextRow();
                if (excelRow == null) yield break;
                yield return excelRow;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        public int GetRowCount()
        {
            return ExcelDataReader.RowCount;
        }
        public int GetSheetCount()
        {
            return ExcelDataReader.ResultsCount;
        }

        /// <summary>
        /// Reset rewinds to the first sheet and NextResult steps forward from there, so sheets can
        /// be loaded in any order. Setting CurrentSheetHasNoMoreRows leaves no current row until
        /// the first read.
        /// </summary>
        public void LoadSheet(int sheetNumber, bool hasHeaderRow)
        {
            ExcelDataReader.Reset();
            Utilities.RepeatAction(sheetNumber, () => ExcelDataReader.NextResult());
            CurrentRowNumber = 0;
            CurrentSheetHasHeaderRow = hasHeaderRow;
            CurrentSheetHasNoMoreRows = true;
            CurrentSheetIndex = sheetNumber;
        }

        /// <summary>
        /// Opening the file and reading SheetCount is the probe; any exception, such as a missing
        /// file or an unreadable format, yields false.
        /// </summary>
        public static bool CanBeOpenedByExcelReader(string filePath)
        {
            try
            {
                using (var reader = new ExcelReader(filePath))
                {
                    reader.SheetCount.ToString();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The row number grows only when Read succeeds, so it stops at the last real row.
        /// </summary>
        private void AdvanceReader()
        {
            CurrentSheetHasNoMoreRows = !ExcelDataReader.Read();
            if (!CurrentSheetHasNoMoreRows) CurrentRowNumber++;
        }

        /// <summary>
        /// Replaces each cell that has an Excel number format with text produced by
        /// ExcelNumberFormat under the invariant culture; cells without a format keep their raw
        /// value.
        /// </summary>
        private void ApplyFormatting(ExcelRow row)
        {
            var valuesAndIndexes = row.ToList().Select((value, index) => (value, index));
            foreach (var (value, index) in valuesAndIndexes)
            {
                var formatStr = ExcelDataReader.GetNumberFormatString(index);
                if (formatStr != null)
                {
                    var nf = new ExcelNumberFormat.NumberFormat(formatStr);
                    var formatted = nf.Format(value, CultureInfo.InvariantCulture);
                    row[index] = formatted;
                }
            }
        }

        private IExcelRow GetCurrentRow()
        {
            if (CurrentSheetHasNoMoreRows) return null;
            var excelRow = new ExcelRow(ExcelDataReader.GetCurrentRow());
            if (CurrentSheetHasHeaderRow && CurrentRowNumber == 1)
            {
                ApplyFormatting(excelRow);
            }
            return excelRow;
        }

        /// <summary>
        /// Advances before reading, which is why LoadSheet leaves no current row: the first call
        /// returns the sheet's first row.
        /// </summary>
        private IExcelRow GetNextRow()
        {
            AdvanceReader();
            return GetCurrentRow();
        }
    }
}
