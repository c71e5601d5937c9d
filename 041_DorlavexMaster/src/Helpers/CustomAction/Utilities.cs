/*
 * Reads a CSV file into a DataTable of string columns, and writes a DataTable to a CSV file with a
 * header row, using CsvHelper. The two methods share no state. Writing turns each value into text
 * through ToText.
 */
using CsvHelper;
using Dorlavex.SharedModels.CustomActions;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Dorlavex.Master.Helpers.CustomAction
{
	/// <summary>
	/// CSV file helpers for custom actions: every value read is text; without headers the columns
	/// are named Column1, Column2, ...
	/// </summary>
	public class Utilities : IUtilities
	{
		public DataTable CsvToDataTable(string filePath, string delimiter = ",", bool hasHeaders = true, char quote = '\"')
		{
			var dataTable = new DataTable();

			using (var reader = new StreamReader(filePath))
			using (var csv = new CsvReader(reader))
			{
				csv.Configuration.Delimiter = delimiter;
				csv.Configuration.Quote = quote;
				csv.Configuration.HasHeaderRecord = hasHeaders;

				// With headers, the first record becomes the column names. An empty file reads
				// nothing here or below and yields a table with no columns and no rows.
				if (hasHeaders && csv.Read())
				{
					csv.ReadHeader();
					foreach (var header in csv.Context.HeaderRecord)
					{
						dataTable.Columns.Add(header, typeof(string));
					}
				}

				while (csv.Read())
				{
					var record = csv.Context.Record;
					// A record longer than the current columns adds columns named by position. For
					// example, headers A,B and a record of three fields add Column3. A shorter
					// record fills only its leading columns.
					while (dataTable.Columns.Count < record.Length)
					{
						dataTable.Columns.Add($"Column{dataTable.Columns.Count + 1}", typeof(string));
					}

					dataTable.Rows.Add(record.Cast<object>().ToArray());
				}
			}

			return dataTable;
		}

		public void DataTableToCsv(string filePath, DataTable dataTable, string decimalFormat = null)
		{
			// Overwrites any existing file and writes UTF-8 without a byte order mark.
			using (var writer = new StreamWriter(filePath, false, new UTF8Encoding(false)))
			using (var csv = new CsvWriter(writer))
			{
				foreach (DataColumn column in dataTable.Columns)
				{
					csv.WriteField(column.ColumnName);
				}
				csv.NextRecord();

				foreach (DataRow row in dataTable.Rows)
				{
					foreach (var value in row.ItemArray)
					{
						csv.WriteField(ToText(value, decimalFormat));
					}
					csv.NextRecord();
				}
			}
		}

		private static string ToText(object value, string decimalFormat)
		{
			switch (value)
			{
				// Null and DBNull both become an empty field.
				case null:
				case DBNull _:
					return string.Empty;
				// decimalFormat is applied only to decimal and double. For example, 1.5m with
				// "0.00" gives 1.50.
				case decimal d when decimalFormat != null:
					return d.ToString(decimalFormat, CultureInfo.InvariantCulture);
				case double d when decimalFormat != null:
					return d.ToString(decimalFormat, CultureInfo.InvariantCulture);
				// Dates, integers and unformatted numbers use the invariant culture, so the
				// decimal separator is '.' whatever the machine's culture.
				case IFormattable formattable:
					return formattable.ToString(null, CultureInfo.InvariantCulture);
				default:
					return value.ToString();
			}
		}
	}
}
