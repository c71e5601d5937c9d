/*
 * Reads single property values from the database. Each method resolves the named dimension and
 * properties in metadata, builds table and column names from their numeric IDs, and passes the
 * code as a SQL parameter. Every method returns null when a name is missing from metadata or when
 * anything throws, so callers receive null instead of an exception.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Database.Metadata;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links
{
    using Shared.Sql.Connection;

    internal class DatabaseValueGenerator
    {
        /// <summary>
        /// Reads Cat_{property ID} from Entity_{dimension ID} for the row whose LinkField equals
        /// code. For example, dimension ID 3 and property ID 7 read Cat_7 from Entity_3.
        /// SingleOrDefault throws if two entries share a name, and the catch turns that into null.
        /// </summary>
        public static string GetDimensionPropertyValue(IWrappedDBConnection sqlConnection, DatabaseMetadata metadata, string dimensionName, string propertyName, string code)
        {
            try
            {
                var dimension = metadata.Dimensions.SingleOrDefault(d => d.Name == dimensionName);
                if (dimension == null) return null;
                var property = dimension.Properties.SingleOrDefault(p => p.Name == propertyName);
                if (property == null) return null;
                var sql = $"SELECT Cat_{property.ID} FROM Entity_{dimension.ID} WHERE LinkField = @code";
                return sqlConnection.String(sql, new DbParameter[] {new SqlParameter("@code", code)});
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Works in two queries. The first takes the dimension's branch ID from the first
        /// Quanta_All row whose current transaction property equals code. The second reads the
        /// lookup property from the Entity row with that ID.
        /// </summary>
        public static string GetDimensionPropertyValueForTransaction(IWrappedDBConnection sqlConnection, DatabaseMetadata metadata, string dimensionName, string lookupPropertyName, string currentPropertyName, string code)
        {
            try
            {
                // A blank code gives an empty string rather than null, and no query runs.
                if (string.IsNullOrWhiteSpace(code)) return string.Empty;
                var dimension = metadata.Dimensions.SingleOrDefault(d => d.Name == dimensionName);
                if (dimension == null) return null;
                var property = dimension.Properties.SingleOrDefault(d => d.Name == lookupPropertyName);
                if (property == null) return null;
                var currentProperty = metadata.TransactionProperties.SingleOrDefault(d => d.Name == currentPropertyName);
                if (currentProperty == null) return null;

                //Need branch id to get dimension property
                var branchSql = $"SELECT top 1 Branch_{dimension.ID} FROM Quanta_All where TranCat_{currentProperty.ID} = @code";
                var branchID = sqlConnection.Integer(branchSql, new DbParameter[] {new SqlParameter("@code", code)});

                // Property ID 0 maps to the LinkField column rather than a Cat_ column.
                var propertyColumn = property.ID == 0 ? "LinkField" : $"Cat_{property.ID}";

                var sql = $"SELECT top 1 {propertyColumn} FROM Entity_{dimension.ID} where ID = {branchID}";
                return sqlConnection.String(sql);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the current transaction property from the first Quanta_All row whose lookup
        /// transaction property equals code.
        /// </summary>
        public static string GetTransactionPropertyValue(IWrappedDBConnection sqlConnection, DatabaseMetadata metadata, string currentPropertyName, string lookupPropertyName, string code)
        {
            try
            {
                var currentProperty = metadata.TransactionProperties.SingleOrDefault(d => d.Name == currentPropertyName);
                if (currentProperty == null) return null;
                var lookupProperty = metadata.TransactionProperties.SingleOrDefault(d => d.Name == lookupPropertyName);
                if (lookupProperty == null) return null;

                var sql = $"SELECT top 1 TranCat_{currentProperty.ID} FROM Quanta_All WHERE TranCat_{lookupProperty.ID} = @code";
                return sqlConnection.String(sql, new DbParameter[] {new SqlParameter("@code", code)});
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
