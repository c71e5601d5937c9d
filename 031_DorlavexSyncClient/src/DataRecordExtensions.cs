using System.Data;

namespace Dorlavex.Sync.Client
{
    internal static class DataRecordExtensions
    {
        /// <summary>
        /// The values of the row a reader stands on (a worksheet row, a result row), one per field.
        /// </summary>
        public static object[] GetCurrentRow(this IDataRecord record)
        {
            var values = new object[record.FieldCount];
            // Field by field: not every reader supports GetValues (ExcelDataReader does not).
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = record.GetValue(i);
            }
            return values;
        }
    }
}
