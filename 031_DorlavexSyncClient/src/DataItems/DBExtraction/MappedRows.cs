/*
 * Lazily turns each string row into a dictionary that maps column name to cell value, matching
 * cells to columns by index.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Provide an enumerable, to return mapped column-name-value rows.
    /// </summary>
    internal class MappedRows : IEnumerable<Dictionary<string, string>>
    {
        public MappedRows(IEnumerable<string[]> rows, List<Column> columns)
        {
            Rows = rows;
            Columns = columns;
        }

        private List<Column> Columns { get; set; }

        private IEnumerable<string[]> Rows { get; set; }

        public IEnumerator<Dictionary<string, string>> GetEnumerator()
        {
            foreach (var row in Rows)
            {
                var mappedRow = new Dictionary<string, string>();

                // Each row gets its own dictionary. If two columns share a name, the later cell's
                // value wins, and a row longer than Columns throws.
                for (var i = 0; i < row.Length; i++)
                    mappedRow[Columns[i].Name] = row[i];

                yield return mappedRow;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
