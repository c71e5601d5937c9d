/*
 * Fills "%%Name%%" transaction property placeholders in a link URL, where "->" in a name is
 * written as "--". The value comes from the row when the property is both in the query and in the
 * result. Otherwise it comes from the first transaction whose property named by the column ID
 * equals the row's value in that column.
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

    internal class TransactionPropertiesProcessor : IUrlProcessor
    {
        public TransactionPropertiesProcessor(IWrappedDBConnection sqlConnection, QueryXml queryXml, DatabaseMetadata databaseMetadata, Column column, Models.TableResult overallResult, DataRow dataRow)
        {
            SqlConnection = sqlConnection;
            QueryXml = queryXml;
            DatabaseMetadata = databaseMetadata;
            Column = column;
            DataRow = dataRow;
            Result = overallResult;
        }

        private Column Column { get; }

        private DatabaseMetadata DatabaseMetadata { get; }

        private DataRow DataRow { get; }

        private QueryXml QueryXml { get; }

        private Models.TableResult Result { get; }

        private IWrappedDBConnection SqlConnection { get; }

        public string Process(string url)
        {
            var processedUrl = url;
            foreach (var property in DatabaseMetadata.TransactionProperties)
            {
                // Only the encoded "%%Name%%" form is handled here; the raw "%%!Name!%%" form is
                // not.
                var wildcardHtmlEncodedPlaceholder = "%%" + property.Name.Replace("->", "--") + "%%";
                if (processedUrl.Contains(wildcardHtmlEncodedPlaceholder))
                {
                    var propertyIsInQuery = QueryXml.View.TransactionProperties.Any(x => x.Name == property.Name);
                    var propertyIsInResult = Result.Columns.Any(c => c.Name == property.Name);
                    // DBNull in the row gives an empty string. A null lookup passes through
                    // UrlEncode as null, and Replace then removes the placeholder.
                    var propertyValue = propertyIsInQuery && propertyIsInResult
                        ? DataRow[property.Name] == DBNull.Value ? "" : DataRow[property.Name].ToString()
                        : DatabaseValueGenerator.GetTransactionPropertyValue(SqlConnection, DatabaseMetadata, property.Name, Column.ID, DataRow[Column.ID].ToString());
                    processedUrl = processedUrl.Replace(wildcardHtmlEncodedPlaceholder, HttpUtility.UrlEncode(propertyValue));
                }
            }
            return processedUrl;
        }
    }
}
