/*
 * Rebuilds a result table so that the view dimension's property columns, together with any
 * RowMeasure column, collapse into one leading string column named Code. Every other column is
 * copied with its name, type and value. Each collapsed value is formatted by type: dates through
 * the Dorlavex date formatter, numbers as invariant-culture doubles, paragraph properties
 * truncated and formatted, and anything else by ToString. The parts are joined with "|" in the
 * original column order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult.PropertyConcatenation
{
    public class CreateDataTableWithConcatenatedPropertyColumns : IQueryHandler
        <CreateDataTableWithConcatenatedPropertyColumnsQuery, DataTable>
    {
        public DataTable Handle(CreateDataTableWithConcatenatedPropertyColumnsQuery query)
        {
            var propertyColumns = query.Query.Properties(query.Query.View.Dimension);
            var transformedResult = new DataTable();
            // Code is added first so it becomes column 0, ahead of the copied columns.
            transformedResult.Columns.Add("Code", typeof(string));
            foreach (DataColumn column in query.OriginalResult.Columns)
            {
                if (!propertyColumns.Contains(column.ColumnName) &&
                    column.ColumnName != "RowMeasure")
                {
                    transformedResult.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            foreach (DataRow row in query.OriginalResult.Rows)
            {
                var newRow = transformedResult.NewRow();
                var concatenatedValues = new List<string>();
                foreach (DataColumn column in query.OriginalResult.Columns)
                {
                    var value = row[column];
                    if (propertyColumns.Contains(column.ColumnName) ||
                        column.ColumnName == "RowMeasure")
                    {
                        if (column.DataType.Name.EqualsOneOf(DbDataTypeCategories.DATE_TYPES))
                        {
                            if (value == DBNull.Value)
                            {
                                concatenatedValues.Add("");
                            }
                            else
                            {
                                concatenatedValues.Add(((DateTime)value).ToDorlavexDateString((TimeZoneInfo)null, (string)null));
                            }
                        }
                        else if (column.DataType.Name.EqualsOneOf(DbDataTypeCategories.NUMBER_TYPES))
                        {
                            // The double is written with the invariant culture, so a value of 12.5
                            // gives "12.5" with a dot whatever the server culture.
                            concatenatedValues.Add(value == DBNull.Value ? "" : value.ToString().ToDouble().ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            // First throws if the view dimension is absent from the metadata; a
                            // property not found there gives null and falls through to plain
                            // ToString.
                            var existingProperty =
                                query.DatabaseMetadata.Dimensions.First(
                                    d => d.Name == query.Query.View.Dimension).Properties.FirstOrDefault(
                                    p => p.Name == column.ColumnName);

                            if (existingProperty?.Type == Property.DataType.Paragraph)
                            {
                                concatenatedValues.Add(
                                    Property.TruncateAndFormatParagraphProperty(value.ToString()));
                            }
                            else
                            {
                                concatenatedValues.Add(value.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Copying by name works because the same non-collapsed columns were added
                        // to the new table above.
                        newRow[column.ColumnName] = value;
                    }
                }
                // The parts "A", "" and "3" give "A||3"; empty parts keep the separator count the
                // same across rows.
                newRow["Code"] = string.Join("|", concatenatedValues.ToArray());
                transformedResult.Rows.Add(newRow);
            }
            return transformedResult;
        }
    }
}
