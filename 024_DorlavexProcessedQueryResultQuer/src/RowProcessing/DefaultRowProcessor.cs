/*
 * Turns one DataRow of a query result into a TableResult.Row. The row first gets a key. Then each
 * data column that maps to a result column gets a raw value, a formatted value and links, unless
 * GetValueForColumn replaced the value; in that case the replacement text is stored as both value
 * and formatted value. Conditional formatting and calculated row details run last, once every cell
 * is in the row. RowsProcessor calls ProcessRow once per row, passing the column map of that row's
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;
using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.Models;
using Dorlavex.Models.Utilities;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using System.Data;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting.Types;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation;
using Shared.Logging;
using Shared.Sql.Connection;
using static Dorlavex.ProcessedQueryResult.QueryResultProcessing.StandardQueryResultToTableResultConverterQuery;
using Constants = Dorlavex.Query.Constants;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    public static class DefaultRowProcessor
    {
        /// <summary>
        /// dataColumnNameToColumn decides which data columns appear in the row. A data column
        /// missing from it gets no cell at all.
        /// </summary>
        public static TableResult.Row ProcessRow(Func<string, string> settingsReader, QueryXml queryXml, Dorlavex.Query.QueryResult queryResult, DatabaseMetadata databaseMetadata, TableResult result, ISet<TableResult.Column> codeColumns, Dimension metadataDimension, bool useCodeAsKey,
            IWrappedDBConnection sqlConnection, int index, DataRow dataRow, bool populateRawValues, IValueFormatter valueFormatter, IConditionalFormatter conditionalFormatter,
            FinancialStatementDependencies fsDependencies, int level, Dictionary<string, TableResult.Column> dataColumnNameToColumn)
        {
            var row = new TableResult.Row { Level = level, Index = index };
            // Company queries get no key. Otherwise the key comes from the Code column, from the
            // concatenated first column, or from the view dimension's properties, checked in that
            // order.
            if (!queryXml.IsCompany())
            {
                if (useCodeAsKey)
                {
                    row.Key = dataRow["Code"].ToString();
                }
                else if (queryXml.View.ConcatenateProperties)
                {
                    // If concatenating, the first column in each rows will be the concatenated values.
                    row.Key = dataRow[0].ToString();
                }
                else
                {
                    // Each property adds one segment and the segments are joined with "|". Two
                    // properties with values North and 2 give the key "North|2"; a null date or
                    // number gives an empty segment, as in "North|".
                    var keyBuilder = new List<string>();
                    foreach (var property in queryXml.Properties(queryXml.View.Dimension))
                    {

                        // The property's type is read from the main result table's column of the
                        // same name, so every property of the view dimension must exist as a
                        // column there.
                        if (queryResult.Main.Columns[property].DataType.Name.EqualsOneOf(Query.Constants.DbDataTypeCategories.DATE_TYPES))
                        {
                            keyBuilder.Add(dataRow.IsNull(property) ? string.Empty : ((DateTime)dataRow[property]).ToDorlavexDateString());
                        }
                        else if (queryResult.Main.Columns[property].DataType.Name.EqualsOneOf(Query.Constants.DbDataTypeCategories.NUMBER_TYPES))
                        {
                            // Numbers pass through a double and are printed with the invariant
                            // culture, so the key text does not depend on the current culture.
                            keyBuilder.Add(dataRow.IsNull(property) ? string.Empty : dataRow[property].ToString().ToDouble().ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            // Paragraph properties are truncated before they go into the key. When
                            // metadataDimension is null, no property counts as a paragraph.
                            if (metadataDimension?.Properties.SingleOrDefault(p => p.Name == property)?.Type.ToString() == "Paragraph")
                            {
                                keyBuilder.Add(Property.TruncateParagraphProperty(dataRow[property].ToString()));
                            }
                            else
                            {
                                keyBuilder.Add(dataRow[property].ToString());
                            }

                        }
                    }
                    row.Key = string.Join("|", keyBuilder.ToArray());
                }
            }

            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                // Data columns with no mapped result column produce no cell.
                dataColumnNameToColumn.TryGetValue(dataColumn.ColumnName, out var column);
                if (column == null)
                {
                    continue;
                }
                var valueForColumn = new GetValueForColumn().Handle(new GetValueForColumnQuery
                {
                    Column = column,
                    Query = queryXml,
                    Value = dataRow[dataColumn]
                });

                var cellValue = valueForColumn.Value;

                // Raw values are stored before any replacement or formatting and are keyed by
                // column ID.
                if (populateRawValues)
                {
                    row.RawValues.Add(column.ID, cellValue);
                }

                // A replaced value skips number formatting, the value formatter and link
                // population; its string form is used for display as it is.
                if (valueForColumn.ValueHasBeenReplaced)
                {
                    var valueAsString = cellValue.ToString();
                    row.Values.Add(column.ID, valueAsString);
                    row.FormattedValues.Add(column.ID, valueAsString);
                }
                else
                {
                    SetValueForRow(queryXml, level, codeColumns, dataColumn, dataRow, column, row, cellValue, valueFormatter);

                    PopulateLinks(queryXml, settingsReader, sqlConnection, databaseMetadata, result, column, metadataDimension, dataRow, row, fsDependencies.Flags.IsFsLicense);
                }
            }

            // Runs after the loop so that it sees every cell of the row.
            conditionalFormatter.Apply(row);

            var setCalculatedRowDetailsCommand =
                new SetCalculatedRowDetailsCommand
                {
                    DatabaseMetadata = databaseMetadata,
                    QueryXml = queryXml,
                    Row = row,
                    DataRow = dataRow,
                    FsDependencies = fsDependencies,
                    
                };
            // Receives both the finished row and the source DataRow.
            new SetCalculatedRowDetails().Handle(setCalculatedRowDetailsCommand);

            return row;
        }

        /// <summary>
        /// A new ConditionalLinkPopulater is created for each cell.
        /// </summary>
        private static void PopulateLinks(QueryXml queryXml, Func<string, string> settingsReader, IWrappedDBConnection sqlConnection, DatabaseMetadata databaseMetadata, TableResult result, TableResult.Column column, Dimension metadataDimension, DataRow dataRow, TableResult.Row row, bool financialStatementsLicence)
        {
            new ConditionalLinkPopulater(queryXml, settingsReader, sqlConnection, databaseMetadata, result, financialStatementsLicence).Populate(column, metadataDimension, dataRow, row);
        }

        /// <summary>
        /// Writes the display text of one cell into row.Values, records truncation, and then passes
        /// the unformatted source value to the value formatter.
        /// </summary>
        private static void SetValueForRow(QueryXml queryXml, int level, ISet<TableResult.Column> codeColumns, DataColumn dataColumn, DataRow dataRow, TableResult.Column column, TableResult.Row row, object columnValue, IValueFormatter valueFormatter)
        {
            var isTruncated = false;
            // The raw culture-invariant formatter is used in three cases: the column has no
            // decimal places set, it is a code column, or it is a level-specific column whose ID
            // is "level|name" (for level 2 and data column Amount, "2|Amount"). Otherwise the
            // value gets a fixed number of decimals; FormatDecimalPlaces 2 builds the pattern
            // "0.00".
            var formatted = !column.FormatDecimalPlaces.HasValue || codeColumns.Contains(column)
                                                                 || column.ID.Equals(level + "|" + dataColumn.ColumnName)
                ? CultureInvariantRawValueFormatter.Format(column, columnValue, out isTruncated)
                : NumberFormatter.FormatCultureInvariant(columnValue, "0." + new string('0', (int)column.FormatDecimalPlaces));

            // In finance queries a database null shows as an empty string, whichever formatter ran
            // above.
            if (queryXml.IsFinance() && columnValue == DBNull.Value)
            {
                formatted = "";
            }

            // We only evaluate and translate if this is the first column ("Account Name") of the CoA
            if (queryXml.IsCompany() && dataColumn.Ordinal == 0)
            {
                formatted = ValueTranslator.EvaluateAndTranslate(formatted);
            }

            row.Values.Add(column.ID, formatted);

            // Only true is recorded, so a missing entry means the value was not truncated.
            if (isTruncated)
            {
                row.ValueIsTruncated.Add(column.ID, isTruncated);
            }

            // CellValue is the source value, not the text stored in Values.
            var valueFormatterCommand = new ValueFormatterCommand {DataRow = dataRow, Column = column, Row = row, CellValue = columnValue};

            valueFormatter.Handle(valueFormatterCommand);
        }
    }
}
