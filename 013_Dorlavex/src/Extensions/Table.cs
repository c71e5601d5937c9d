/*
 * Turns DataTable results into string-formatted pages of rows for a grid response. Columns are
 * described by Column objects, either inferred from a DataTable's column types or added by
 * callers, and each can carry a numeric format, a custom formatter and a CSS function. Process
 * applies a Request: it can return only keys, adds column metadata on the first page, sorts by a
 * known column, takes pages of 100 rows, then renders each row through ProcessRow. ProcessRow
 * HTML-encodes plain text, converts dates into TimeZoneInfo, and adds raw and CSS companion
 * values. Header rows are stored separately and returned unchanged in every response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using System.Web;
using Shared.Extensions;

namespace Dorlavex.Extensions
{
    public class Table
    {
        public Table()
        {
            Columns = new List<Column>();
            HeaderRows = new List<Row>();
        }
        public Table(DataTable table, bool showDateTime = false)
        {
            Columns = new List<Column>();
            HeaderRows = new List<Row>();
            foreach (DataColumn column in table.Columns)
            {
                var col = new Column();
                col.Name = column.ColumnName;
                col.Title = column.ColumnName;
                // The column type is chosen by CLR type name; any type not listed, such as Single
                // or Byte, falls to Text.
                if (column.DataType.Name.EqualsOneOf("Double", "Decimal", "Int16", "Int32", "Int64"))
                {
                    col.Type = ColumnType.Number;
                }
                else if (column.DataType.Name.EqualsOneOf("DateTime", "DateTime2"))
                {
                    // showDateTime applies to every date column at once, choosing time-of-day
                    // output for all of them or for none.
                    col.Type = showDateTime? ColumnType.DateTime : ColumnType.Date;
                }
                else if (column.DataType.Name.Equals("Boolean"))
                {
                    col.Type = ColumnType.Boolean;
                }
                else
                {
                    col.Type = ColumnType.Text;
                }
                Columns.Add(col);
            }
        }
        public List<Column> Columns { get; set; }
        public List<Row> HeaderRows { get; set; }

        public string KeyField { get; set; }

        public TimeZoneInfo TimeZoneInfo { get; set; }

        public Func<DataRow, string> RowCss { get; set; }

        /// <summary>
        /// Returns null when no column has this name; SingleOrDefault throws if two columns share
        /// the name.
        /// </summary>
        public Column this[string name]
        {
            get
            {
                return Columns.SingleOrDefault(c => c.Name == name);
            }
        }

        public void AddHeaderRow(DataRow dataRow)
        {
            var row = new Row();
            foreach (var c in Columns)
            {
                // Reads by position in Columns, so Columns must be in the same order as dataRow's
                // columns; ProcessRow reads by name instead.
                var value = dataRow[Columns.IndexOf(c)];
                var str = "";
                if (c.HasFormat)
                {
                    // With a format set, numbers are parsed and reformatted and dates become empty
                    // strings. Without one, the raw ToString is used. Header values are never
                    // HTML-encoded.
                    if (c.Type == ColumnType.Number)
                    {
                        str = value.ToString().ToDouble().ToString(c.Format);
                    }
                    else if (c.Type == ColumnType.Date)
                    {
                        str = "";  
                    }
                    else
                    {
                        str = value.ToString();
                    }
                }
                else
                {
                    str = value.ToString();
                }
                row.Values.Add(c.Name, str);
            }
            HeaderRows.Add(row);
        }
        public void AddHeaderRow(Row row)
        {
            HeaderRows.Add(row);
        }
        public Response Process(DataTable table, Request request)
        {
            var response = new Response();
            IEnumerable<DataRow> rows = table.AsEnumerable();
            // With KeyField set, KeysOnly returns only Keys and leaves Count and Rows unset;
            // without KeyField, KeysOnly has no effect.
            if (request.KeysOnly && !String.IsNullOrEmpty(KeyField))
            {
                response.Keys = rows.Select(r => r.Field<object>(KeyField).ToString()).ToList();
                return response;
            }
            // Count is the total row count before paging.
            response.Count = rows.Count();
            if (request.PageIndex <= 1)
            {
                response.Columns = new List<object>();
                foreach (var c in Columns)
                {
                    if (c.IsVisible)
                    {
                        response.Columns.Add(new { name = c.Name, title = c.Title, type = c.Type.ToString() });
                    }
                }
                // PageIndex 0 or 1 gets visible-column metadata. Keys are added only when all rows
                // fit one page or paging is off, so 250 rows on page 1 get no keys unless WithKeys
                // is true.
                if (request.PageIndex == 0 || response.Count <= 100)
                {
                    if (!String.IsNullOrEmpty(KeyField))
                    {
                        response.Keys = rows.Select(r => r.Field<object>(KeyField).ToString()).ToList();
                    }
                }
            }

            response.HeaderRows = HeaderRows;
            // WithKeys true adds keys on any page; false or null keeps whatever was decided above.
            if (request.WithKeys.HasValue)
            {
                if (request.WithKeys.Value && !String.IsNullOrEmpty(KeyField))
                {
                    response.Keys = rows.Select(r => r.Field<object>(KeyField).ToString()).ToList();
                }
            }

            response.HeaderRows = HeaderRows;
            
            if (!request.NoSort)
            {
                // Sorting happens only when the name matches a defined column; otherwise row order
                // stays as it is, though SortColumn is still echoed back.
                if (!String.IsNullOrEmpty(request.SortColumn) && Columns.Any(c => c.Name == request.SortColumn))
                {
                    rows = request.SortDescending ? rows.OrderByDescending(r => r.Field<object>(request.SortColumn)) : rows.OrderBy(r => r.Field<object>(request.SortColumn));
                }
                response.SortColumn = request.SortColumn;
                response.SortDescending = request.SortDescending; 
            }
            if (!request.NoPage)
            {
                // PageIndex 0 returns every row. Page n skips (n-1)*100 rows, so page 3 skips 200
                // and takes up to 100.
                if (request.PageIndex != 0)
                {
                    var skip = (request.PageIndex - 1) * 100;
                    rows = rows.Skip(skip).Take(100);
                }
                response.PageIndex = request.PageIndex;
            }
            response.Rows = new List<Row>();
            foreach (var row in rows)
            {
                // The sort and paging are deferred queries and run only here, as rows are
                // enumerated.
                response.Rows.Add(this.ProcessRow(row, this.TimeZoneInfo));
            }
            return response;
        }

        private Row ProcessRow(DataRow dataRow, TimeZoneInfo timeZoneInfo = null)
        {
            var row = new Row();            
            if (!String.IsNullOrEmpty(KeyField))
            {
                row.Key = HttpUtility.HtmlEncode(dataRow[KeyField].ToString());
            }
            if (this.RowCss != null)
            {
                row.Css = this.RowCss(dataRow);
            }
            foreach (var c in Columns)
            {
                var value = dataRow[c.Name];
                var str = "";
                // Precedence: a Formatter wins, then a formatted number, then date handling, and
                // anything else is HTML-encoded. Formatter output and formatted numbers are not
                // encoded.
                if (c.HasFormatter)
                {
                    str = c.Formatter(dataRow, c.Name);
                }
                else if (c.HasFormat && c.Type == ColumnType.Number)
                {
                    str = value.ToString().ToDouble().ToString(c.Format);
                }
                else if (c.Type == ColumnType.Date)
                {
                    // A DBNull value gives an empty ToString, so a null date renders as an empty
                    // string instead of failing the cast.
                    str = String.IsNullOrEmpty(value.ToString()) ? "" : ((DateTime)value).ToDorlavexDateString(timeZoneInfo);
                }
                else if (c.Type == ColumnType.DateTime)
                {
                    str = String.IsNullOrEmpty(value.ToString()) ? "" : ((DateTime)value).ToDorlavexDateTimeString(timeZoneInfo);
                }
                else
                {
                    str = HttpUtility.HtmlEncode(value.ToString());
                }
                row.Values.Add(c.Name, str);
                if (c.Css != null)
                {
                    // Css is called with the raw cell value, and its result is stored under the
                    // column name plus "_CSS".
                    row.Values.Add(c.Name + "_CSS", c.Css(value));
                }
                if (c.Type == ColumnType.Number)
                {
                    // Every number also gets an invariant-culture copy under "_Raw", so a
                    // RawFormat of "0.00" turns 1234.5 into "1234.50" in any culture.
                    row.Values.Add(c.Name+"_Raw", value.ToString().ToDouble().ToString(c.RawFormat, CultureInfo.InvariantCulture));
                }
            }
            return row;
        }
        public enum ColumnType
        {
            Text,
            Number,
            Date,
            DateTime,
            Boolean
        }
        public class Column
        {
            public Column()
            {
                // Columns are visible by default. A hidden column is left out of response metadata
                // but is still rendered in every row.
                IsVisible = true;
                UpdateRawFormat();
            }
            private ColumnType _Type;
            private string _Format;
            public Func<object, string> Css { get; set; }
            public string Format
            {
                get
                {
                    return _Format;
                }
                set
                {
                    _Format = value;
                    UpdateRawFormat();
                }
            }
            public Func<DataRow, string, string> Formatter { get; set; }
            public bool HasFormat
            {
                get
                {
                    return !String.IsNullOrEmpty(this.Format);
                }
            }
            public bool HasFormatter 
            {
                get
                {
                    return this.Formatter != null;
                }
            }
            public bool IsVisible { get; set; }
            public string Name { get; set; }
            public string RawFormat { get; set; }
            public string Title { get; set; }
            public ColumnType Type
            {
                get
                {
                    return _Type;
                }
                set
                {
                    _Type = value;
                    UpdateRawFormat();
                }
            }
            /// <summary>
            /// Runs whenever Type or Format changes. It sets RawFormat to as many decimals as
            /// Format shows by formatting 0.111111 and 0 and counting the '1' characters. Without a
            /// format, "0.111111" has six of them and "0" has none, giving "0.000000".
            /// </summary>
            public void UpdateRawFormat()
            {
                if (this.Type == ColumnType.Number)
                {
                    var one = 0;
                    var noOne = 0.111111;
                    var oneFormatted = one.ToString();
                    var noOneFormatted = noOne.ToString();
                    if (this.HasFormat)
                    {
                        oneFormatted = one.ToString().ToDouble().ToString(this.Format);
                        noOneFormatted = noOne.ToString().ToDouble().ToString(this.Format);
                    }
                    var decimalPlaces = noOneFormatted.ToCharArray().Count(c => c == '1') - oneFormatted.ToCharArray().Count(c => c == '1');
                    this.RawFormat = "0."+new String('0', decimalPlaces);
                }
            }
        }
        public class Request
        {
            public bool KeysOnly { get; set; }
            public bool NoPage { get; set; }
            public bool NoSort { get; set; }
            public int PageIndex { get; set; }
            public string SortColumn { get; set; }
            public bool SortDescending { get; set; }
            /// <summary>
            /// Null leaves key inclusion to the first-page rules in Process; true forces keys and
            /// false adds none beyond those rules.
            /// </summary>
            public bool? WithKeys { get; set; }
        }
        public class Response
        {
            public int ColumnCount { get; set; }
            public List<Object> Columns { get; set; }
            public int Count { get; set; }
            public List<Row> HeaderRows { get; set; }
            public List<string> Keys { get; set; }
            public int PageIndex { get; set; }
            public List<Row> Rows { get; set; }
            public string SortColumn { get; set; }
            public bool SortDescending { get; set; }
        }

        /// <summary>
        /// Values are keyed by column name, plus "_CSS" and "_Raw" entries for columns that produce
        /// them.
        /// </summary>
        public class Row
        {
            public Row()
            {
                this.Values = new Dictionary<string, string>();
            }
            public Row(string key)
            {
                this.Key = key;
                this.Values = new Dictionary<string, string>();
            }
            public string Css { get; set; }
            public string Key { get; set; }
            public Dictionary<string, string> Values { get; set; }
        }
    }
}
