/*
 * Fills dimension property placeholders in a link URL for one row of a dimension result. For each
 * property of the dimension, "%%Name%%" gets the URL-encoded value and "%%!Name!%%" gets the raw
 * value. The value comes from the row when the property is both in the query and in the result.
 * Otherwise it is looked up in the database using the row's Code. Afterwards, if the row has a
 * Code column, every remaining bare "%%" becomes the encoded code.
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

    internal class DimensionPropertiesProcessor : IUrlProcessor
    {
        public DimensionPropertiesProcessor(IWrappedDBConnection sqlConnection, QueryXml queryXml, DatabaseMetadata databaseMetadata, Models.TableResult result, Dimension dimensionMetadata, DataRow dataRow)
        {
            SqlConnection = sqlConnection;
            QueryXml = queryXml;
            DatabaseMetadata = databaseMetadata;
            Result = result;
            DimensionMetadata = dimensionMetadata;
            DataRow = dataRow;
        }

        private DatabaseMetadata DatabaseMetadata { get; }

        private DataRow DataRow { get; }

        private Dimension DimensionMetadata { get; }

        private QueryXml QueryXml { get; }

        private Models.TableResult Result { get; }

        private IWrappedDBConnection SqlConnection { get; }

        public string Process(string url)
        {
            var processedUrl = ProcessUrlForProperties(url);
            if (HasCodeColumn())
            {
                // This step must follow the named placeholders because it replaces every "%%",
                // including the delimiters of any placeholder that has not been filled yet.
                processedUrl = ProcessUrlForCodeProperty(processedUrl);
            }
            return processedUrl;
        }

        private string ProcessUrlForProperties(string url)
        {
            // Aggregate passes the URL through each property in turn, so each step works on the
            // previous step's output.
            return DimensionMetadata.Properties.Aggregate(url, (current, property) => ProcessUrlForProperty(property, current));
        }

        private string ProcessUrlForProperty(Property property, string processedUrl)
        {
            // Nested names are written with "--" inside placeholders. For example, property
            // "Region->Manager" matches "%%Region--Manager%%".
            var propertyNameWithReplacedNestedProperties = property.Name.Replace("->", "--");
            var wildcardHtmlEncodedPlaceholder = "%%" + propertyNameWithReplacedNestedProperties + "%%";
            var wildcardNonHtmlEncodedPlaceholder = "%%!" + propertyNameWithReplacedNestedProperties + "!%%";
            // URLs without either form skip both the row check and the database query for this
            // property.
            if (!processedUrl.Contains(wildcardHtmlEncodedPlaceholder) && !processedUrl.Contains(wildcardNonHtmlEncodedPlaceholder))
            {
                return processedUrl;
            }

            // Both checks and the row lookup use the unchanged property name, so the result column
            // must carry exactly that name.
            if (QueryContainsProperty(property) && ResultContainsProperty(property))
            {
                //If the property is in the query and result get the value from the result
                var value = GetDimensionPropertyValueFromRow(property);
                return processedUrl.Replace(wildcardHtmlEncodedPlaceholder, HttpUtility.UrlEncode(value)).Replace(wildcardNonHtmlEncodedPlaceholder, value);
            }

            //Get the value from the database
            var propertyValue = GetDimensionPropertyValueFromCode(property);

            // When the row has no Code column, the lookup gets a null code. A null lookup result
            // makes UrlEncode return null, and Replace then removes the placeholders.
            return processedUrl.Replace(wildcardHtmlEncodedPlaceholder, HttpUtility.UrlEncode(propertyValue)).Replace(wildcardNonHtmlEncodedPlaceholder, propertyValue);
        }

        private bool QueryContainsProperty(Property property)
        {
            return QueryXml.Properties(DimensionMetadata.Name).Contains(property.Name);
        }

        private bool ResultContainsProperty(Property property)
        {
            return Result.Columns.Any(c => c.Name == property.Name);
        }

        private string GetDimensionPropertyValueFromRow(Property property)
        {
            // DBNull cells become an empty string.
            return DataRow[property.Name] != DBNull.Value ? DataRow[property.Name].ToString() : "";
        }

        private string GetDimensionPropertyValueFromCode(Property property)
        {
            return DatabaseValueGenerator.GetDimensionPropertyValue(SqlConnection, DatabaseMetadata, DimensionMetadata.Name, property.Name, GetCodeValue());
        }

        private string GetCodeValue()
        {
            if (!HasCodeColumn())
            {
                return null;
            }
            return DataRow["Code"].ToString();
        }

        private bool HasCodeColumn()
        {
            return DataRow.Table.Columns.Contains("Code");
        }

        /// <summary>
        /// The bare-"%%" replacement is delegated to CurrentRowValueProcessor with the "Code"
        /// column.
        /// </summary>
        private string ProcessUrlForCodeProperty(string processedUrl)
        {
            return new CurrentRowValueProcessor("Code", DataRow).Process(processedUrl);
        }
    }
}
