/*
 * Fills a row's links for one column by turning each link's URL template into a final URL. Setting
 * placeholders are resolved first through the injected SettingGetter. For a dimension result,
 * dimension property placeholders are then filled. Otherwise transaction property, dimension and
 * bare "%%" row-value placeholders are filled, in that order. The name and URL pairs are stored
 * under the column ID in row.Links.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dorlavex.Database.Metadata;
using static Dorlavex.Models.TableResult;
using Link = Dorlavex.Models.TableResult.Link;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    using Shared.Sql.Connection;

    public class LinkPopulater
    {
        public LinkPopulater(Func<string, string> settingGetter, IWrappedDBConnection sqlConnection)
        {
            SettingGetter = settingGetter;
            SqlConnection = sqlConnection;
        }

        public Func<string, string> SettingGetter { get; }

        public IWrappedDBConnection SqlConnection { get; }

        public void Populate(QueryXml queryXml, Column column, DatabaseMetadata databaseMetadata, Models.TableResult result, Dimension dimensionMetadata, DataRow dataRow, Row row)
        {
            if (column.HasLinks)
            {
                var links = new List<Link>();
                // The processors are built once per column and reused for every link, because they
                // depend only on the column and the row.
                var dimensionProcessor = new PlaceholderProcessors.DimensionPropertiesProcessor(SqlConnection, queryXml, databaseMetadata, result, dimensionMetadata, dataRow);
                var transactionProcessor = new PlaceholderProcessors.TransactionPropertiesProcessor(SqlConnection, queryXml, databaseMetadata, column, result, dataRow);
                var dimensionsProcessor = new PlaceholderProcessors.DimensionsProcessor(SqlConnection, queryXml, databaseMetadata, column, result, dataRow);
                foreach (var link in column.Links)
                {
                    var url = link.URL;
                    url = ProcessSettingsPlaceholder(url);
                    if (dimensionMetadata != null)
                    {
                        url = dimensionProcessor.Process(url);
                    }
                    else
                    {
                        url = transactionProcessor.Process(url);
                        url = dimensionsProcessor.Process(url);
                        // This processor runs last because it replaces every remaining "%%", which
                        // would also consume the delimiters of the named placeholders.
                        url = new PlaceholderProcessors.OverallResultCurrentRowValueProcessor(queryXml, column, dataRow).Process(url);
                    }

                    links.Add(new Link{ Name = link.Name, URL = url });
                }
                row.Links.Add(column.ID, links);
            }
        }

        /// <summary>
        /// Replaces each "%%setting|Name%%" token with SettingGetter("Name"), repeating until no
        /// "%%setting|" remains.
        /// </summary>
        private string ProcessSettingsPlaceholder(string url)
        {
            var startSeparator = "%%setting|";
            var processedUrl = url;
            while (processedUrl.Contains(startSeparator))
            {
                var begin = processedUrl.IndexOf(startSeparator, StringComparison.InvariantCulture);
                var beginOffset = begin + startSeparator.Length;
                // The length runs from the token start through its closing "%%". For
                // "a%%setting|Host%%b", begin is 1 and beginOffset is 11. The closing "%%" is at
                // 15, so the length is 15 + 2 - 1 = 16, which covers "%%setting|Host%%".
                var length = processedUrl.IndexOf("%%", beginOffset, StringComparison.InvariantCulture) + 2 - begin;
                var substring = processedUrl.Substring(begin, length);
                // Stripping every '%' and "setting|" leaves the name, so a '%' inside a name is
                // lost too.
                var propertyName = substring.Replace("%", string.Empty).Replace("setting|", string.Empty);
                if (!string.IsNullOrWhiteSpace(propertyName))
                {
                    var value = SettingGetter(propertyName);
                    // Replace swaps every copy of the same token in one step.
                    processedUrl = processedUrl.Replace(substring, value);
                }
                else
                {
                    // An empty name removes the token, so the loop can still finish.
                    processedUrl = processedUrl.Replace(substring, string.Empty);
                }
            }
            return processedUrl;
        }
    }
}
