/*
 * Lazily reads an open data reader row by row and yields each row as an array of its values'
 * ToString results. Reading happens under SqlDataItemExtractCulture, so dates follow that format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// An enumerable, containing string-arrays that represent reader rows. Dates are stringified.
    /// </summary>
    internal class StringifiedRows : IEnumerable<string[]>
    {
        public StringifiedRows(IDataReader dataReader)
        {
            DataReader = dataReader ?? throw new ArgumentNullException(nameof(dataReader));
        }

        private IDataReader DataReader { get; }

        public IEnumerator<string[]> GetEnumerator()
        {
            // The culture is swapped when enumeration starts and restored when it ends or the
            // enumerator is disposed, so it stays in force on this thread across every yield.
            using (SqlDataItemExtractCulture.AsCurrent())
                while (DataReader.Read())
                {
                    var dataRecord = DataReader;
                    yield return Enumerable.Range(0, dataRecord.FieldCount).Select(i => dataRecord.GetValue(i).ToString()).ToArray();
                }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
