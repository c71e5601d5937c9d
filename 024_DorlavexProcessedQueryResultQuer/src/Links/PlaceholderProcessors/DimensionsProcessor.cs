/*
 * Replaces "%%dimension|Dim|Prop%%" placeholders in a link URL with a dimension property value for
 * the current transaction row. For each dimension in metadata, the loop fills that dimension's
 * placeholders. The value is read from the result column "Prop (Dim)" when possible; otherwise it
 * is fetched from the database through the current column's value. Placeholders naming no known
 * dimension are removed at the end.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using Dorlavex.Database.Metadata;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links.PlaceholderProcessors
{
    using Shared.Sql.Connection;

    internal class DimensionsProcessor : IUrlProcessor
    {
        public DimensionsProcessor(IWrappedDBConnection sqlConnection, QueryXml queryXml, DatabaseMetadata databaseMetadata, Column column, Models.TableResult result, DataRow dataRow)
        {
            SqlConnection = sqlConnection;
            QueryXml = queryXml;
            DatabaseMetadata = databaseMetadata;
            Result = result;
            Column = column;
            DataRow = dataRow;
        }

        private Column Column { get; }
        private DatabaseMetadata DatabaseMetadata { get; }

        private DataRow DataRow { get; }

        private QueryXml QueryXml { get; }

        private Models.TableResult Result { get; }

        private IWrappedDBConnection SqlConnection { get; }

        public string Process(string url)
        {
            var separator = "%%dimension|";
            var processedUrl = url;
            // URLs without the separator are returned untouched, skipping the metadata loop.
            if (!url.Contains(separator))
                return url;
            foreach (var dimension in DatabaseMetadata.Dimensions)
            {
                var replaceSeparator = separator + dimension.Name + "|";
                // Every pass replaces or removes at least the placeholder it found, so the loop
                // ends once none are left for this dimension.
                while (processedUrl.Contains(replaceSeparator))
                {
                    // The search matches "Dim|" only right after the separator of this
                    // dimension's placeholder.
                    var propertyStartIndex = processedUrl.IndexOf(replaceSeparator, System.StringComparison.InvariantCulture) + separator.Length;
                    // The search for the closing "%%" starts past the dimension name, so it lands
                    // after "Dim|Prop".
                    var propertyEndIndex = processedUrl.IndexOf("%%", propertyStartIndex + dimension.Name.Length, System.StringComparison.InvariantCulture);
                    // For "u=%%dimension|Area|Head%%", the separator is 12 characters.
                    // propertyStartIndex is 2 + 12 = 14, and the closing "%%" is at 23. The length
                    // is 23 - 14 + 2 = 11, so the substring is "Area|Head%%".
                    var length = propertyEndIndex - propertyStartIndex + 2;
                    var substring = processedUrl.Substring(propertyStartIndex, length);
                    // Dropping every '%' and "Area|" from "Area|Head%%" leaves "Head".
                    var propertyName = substring.Replace("%", string.Empty).Replace(dimension.Name + "|", string.Empty);
                    if (!string.IsNullOrWhiteSpace(propertyName))
                    {
                        // The result column name for the property, for example "Head (Area)".
                        var modifiedColumnName = propertyName + " (" + dimension.Name + ")";
                        var wildcard = separator + dimension.Name + "|" + propertyName + "%%";
                        var propertyIsTransactionProperty = QueryXml.View.TransactionProperties.Any(x => x.Name == propertyName);
                        var propertyInResult = Result.Columns.Any(c => c.Name == modifiedColumnName);

                        // The row is used only when a query transaction property has this name and
                        // the suffixed column is in the result. Otherwise the lookup treats the
                        // column ID as the transaction property and the row's value in that column
                        // as the code.
                        if (propertyIsTransactionProperty && propertyInResult)
                        {
                            //get the value from the result
                            processedUrl = processedUrl.Replace(wildcard, HttpUtility.UrlEncode(DataRow[modifiedColumnName] == DBNull.Value ? "" : DataRow[modifiedColumnName].ToString()));
                        }
                        else
                        {
                            //Get the value from the database
                            processedUrl = processedUrl.Replace(wildcard, HttpUtility.UrlEncode(DatabaseValueGenerator.GetDimensionPropertyValueForTransaction(SqlConnection, DatabaseMetadata, dimension.Name, propertyName, Column.ID, DataRow[Column.ID].ToString())));
                        }
                    }
                    else
                    {
                        // A blank name, as in "%%dimension|Area|%%", is removed so the loop can
                        // move on.
                        processedUrl = processedUrl.Replace(separator + dimension.Name + "|" + propertyName + "%%", string.Empty);
                    }
                }
            }

            // Removes any leftover "%%dimension|" token, from its start through the next "%%"
            // after it.
            while (processedUrl.Contains(separator))
            {
                var start = processedUrl.IndexOf(separator);
                processedUrl = processedUrl.Remove(start, processedUrl.IndexOf("%%", start + 1) + 2 - start);
            }

            return processedUrl;
        }
    }
}
