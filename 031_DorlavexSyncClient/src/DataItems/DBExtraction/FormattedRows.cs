/*
 * Lazily formats string rows cell by cell. Each cell is paired with the column at the same index,
 * and that column's uppercased type is handed to FormattedCell. The source is enumerated again
 * each time this sequence is enumerated.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// An enumerable (array) of arrays containing formatted rows.
    /// </summary>
    /// <remarks>
    /// Row columns are formatted according to their data-types.
    /// </remarks>
    internal class FormattedRows : IEnumerable<string[]>
    {
        public FormattedRows(IEnumerable<string[]> preFormattedRows, IList<Column> columns, bool doubleQuoteWrap)
        {
            PreFormattedRows = preFormattedRows;
            Columns = columns;
            DoubleQuoteWrap = doubleQuoteWrap;
        }

        private IList<Column> Columns { get; }

        private bool DoubleQuoteWrap { get; }

        private IEnumerable<string[]> PreFormattedRows { get; }

        public IEnumerator<string[]> GetEnumerator()
        {
            foreach (var row in PreFormattedRows)
            {
                // A new array is built for each row, so the source arrays stay unchanged. A row
                // longer than Columns throws when its extra cell is reached.
                var formattedRow = new string[row.Length];

                for (var x = 0; x < row.Length; x++)
                    formattedRow[x] = new FormattedCell(row[x], GetCoumnDataTypeUpperCaseFromIndex(x), DoubleQuoteWrap).GetValue();

                yield return formattedRow;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private string GetCoumnDataTypeUpperCaseFromIndex(int index) => Columns[index].Type.ToUpper();
    }
}
