namespace Dorlavex.Rebates.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using Dorlavex.Database.Metadata;
    using Dorlavex.Rebates.Models;
    using Shared;
    using Shared.Extensions;
    using Shared.Sql.Connection;

    /// <summary>
    /// Helper for reading the Cube.
    /// </summary>
    public class CubeHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CubeHelper" /> class.
        /// </summary>
        /// <param name="rebatesContext">The rebates context.</param>
        public CubeHelper(RebatesContext rebatesContext)
        {
            this.RebatesContext = rebatesContext;
        }

        /// <summary>
        /// Created lazily and kept for the life of this helper; there is no locking, so one
        /// instance should not be shared across threads.
        /// </summary>
        private Dictionary<string, string> CachedEntityValues { get; set; }

        private RebatesContext RebatesContext { get; }

        /// <summary>
        /// Gets the cached definition of an entity value.
        /// </summary>
        /// <param name="databaseId">The database ID.</param>
        /// <param name="dimensionName">Name of the dimension.</param>
        /// <param name="entityCode">The linking code of the entity we want the data for.</param>
        /// <returns>
        /// The code of the dimension entity.
        /// </returns>
        public string GetCachedEntityValue(int databaseId, string dimensionName, string entityCode)
        {
            // Example key: database 3, dimension "Region", code "A1" gives "3:Region:A1". A colon
            // inside a name can make two different lookups share a key.
            var key = databaseId.ToString() + ":" + dimensionName + ":" + entityCode;
            if (this.CachedEntityValues == null)
            {
                this.CachedEntityValues = new Dictionary<string, string>();
            }

            if (this.CachedEntityValues.ContainsKey(key))
            {
                return this.CachedEntityValues[key];
            }

            using (var cubeConnection = this.CreateCubeConnection(databaseId))
            {
                var dimensionID = GetDimensionID(cubeConnection, dimensionName);
                // An unknown dimension returns an empty string and is not cached, so the next call
                // queries again.
                if (dimensionID == 0)
                {
                    return "";
                }

                var categoryID = GetCategoryID(cubeConnection, dimensionID);
                if (categoryID == 0)
                {
                    // A dimension with no category caches null, so later calls skip the database
                    // and return null.
                    this.CachedEntityValues[key] = null;
                    return this.CachedEntityValues[key];
                }

                // Table and column names cannot be parameters, so they are built from numeric IDs
                // and quoted; only the entity code is a parameter.
                var catcolumn = $"Cat_{categoryID}".QuoteIdentifier();
                var entitytable = $"Entity_{dimensionID}".QuoteIdentifier();
                var query = $"select {catcolumn} from {entitytable} where [LinkField] = @entityCode";
                // The result is cached whatever it is, including the default when no row matches.
                new WrappedSqlConnection(cubeConnection).TryStringOrDefault(query, out string value, parameters: new SqlParameter("@entityCode", entityCode));
                this.CachedEntityValues[key] = value;
                return this.CachedEntityValues[key];
            }
        }

        /// <summary>
        /// Gets the data for all entities in the specified dimension.
        /// </summary>
        /// <param name="databaseId">The database ID.</param>
        /// <param name="dimensionName">Name of the dimension.</param>
        /// <returns>
        /// The data for all entities in the specified dimension.
        /// </returns>
        public DataTable GetDimensionEntities(int databaseId, string dimensionName)
        {
            using (var cubeConnection = this.CreateCubeConnection(databaseId))
            {
                var dimensionID = GetDimensionID(cubeConnection, dimensionName);
                // Unlike the lookup methods, a zero dimension or category is not checked here;
                // both flow on into the queries.
                var categoryID = GetCategoryID(cubeConnection, dimensionID);
                var categoryName = GetCategoryName(cubeConnection, dimensionID, categoryID);

                var entitytable = $"Entity_{dimensionID}".QuoteIdentifier();
                string query;
                // With no category name only codes are returned; integer-formatted dimensions sort
                // numerically so that, for example, "10" follows "9" rather than "1".
                if (categoryName == null)
                {
                    // try_cast yields NULL for codes that are not integers, so those rows sort
                    // together rather than failing the query.
                    var codeColumn = GetBranchFormatDataType(cubeConnection, dimensionID) == Property.DataType.Integer ? "try_cast([LinkField] as int)" : "[Code]";
                    query = $"select [LinkField] as [Code] from {entitytable} order by {codeColumn}";
                }
                else
                {
                    var catcolumn = $"Cat_{categoryID}".QuoteIdentifier();
                    var catname = categoryName.QuoteIdentifier();
                    query = $"select [LinkField] as [Code], {catcolumn} as {catname} from {entitytable} order by [Code]";
                }

                return cubeConnection.DataTable(query);
            }
        }

        /// <summary>
        /// Gets the dimensions.
        /// </summary>
        /// <param name="databaseId">The database ID.</param>
        /// <returns>The IDs and names for databases dimensions.</returns>
        public List<KeyValuePair<int, string>> GetDimensions(int? databaseId)
        {
            // No database selected yields an empty list without opening a connection.
            if (!databaseId.HasValue)
            {
                return new List<KeyValuePair<int, string>>();
            }

            using (var cubeConnection = this.CreateCubeConnection(databaseId.Value))
            {
                return GetResultsFromSqlQuery(cubeConnection, "select [ID], [Name] from [Branch]");
            }
        }

        /// <summary>
        /// Gets the defininition of an entity value.
        /// </summary>
        /// <param name="databaseId">The database ID.</param>
        /// <param name="dimensionName">Name of the dimension.</param>
        /// <param name="entityCode">The linking code of the entity we want the data for.</param>
        /// <returns>
        /// The code of the dimension entity.
        /// </returns>
        public string GetEntityValue(int databaseId, string dimensionName, string entityCode)
        {
            using (var cubeConnection = this.CreateCubeConnection(databaseId))
            {
                var dimensionID = GetDimensionID(cubeConnection, dimensionName);
                // Same lookup as the cached version, but an unknown dimension returns null here
                // rather than an empty string, and nothing is cached.
                if (dimensionID == 0)
                {
                    return null;
                }

                var categoryID = GetCategoryID(cubeConnection, dimensionID);
                if (categoryID == 0)
                {
                    return null;
                }

                var catcolumn = $"Cat_{categoryID}".QuoteIdentifier();
                var entitytable = $"Entity_{dimensionID}".QuoteIdentifier();
                var query = $"select {catcolumn} from {entitytable} where [LinkField] = @entityCode";
                new WrappedSqlConnection(cubeConnection).TryStringOrDefault(query, out string value, parameters: new SqlParameter("@entityCode", entityCode));
                return value;
            }
        }

        /// <summary>
        /// Gets the scalars.
        /// </summary>
        /// <param name="databaseId">The database ID.</param>
        /// <returns>The IDs and names for databases scalars.</returns>
        public List<KeyValuePair<int, string>> GetScalars(int? databaseId)
        {
            if (!databaseId.HasValue)
            {
                return new List<KeyValuePair<int, string>>();
            }

            using (var cubeConnection = this.CreateCubeConnection(databaseId.Value))
            {
                return GetResultsFromSqlQuery(cubeConnection, "select [ID], [Name] from [Scalar]");
            }
        }

        /// <summary>
        /// Gets the streams.
        /// </summary>
        /// <param name="databaseId">The database ID.</param>
        /// <returns>The IDs and names for databases streams.</returns>
        public List<KeyValuePair<int, string>> GetStreams(int? databaseId)
        {
            if (!databaseId.HasValue)
            {
                return new List<KeyValuePair<int, string>>();
            }

            using (var cubeConnection = this.CreateCubeConnection(databaseId.Value))
            {
                return GetResultsFromSqlQuery(cubeConnection, "select [ID], [Name] from [Streams]");
            }
        }

        private static Property.DataType GetBranchFormatDataType(SqlConnection cubeConnection, int dimensionID)
        {
            // A null Format falls back to zero before the cast to the data type.
            return (Property.DataType)(new WrappedSqlConnection(cubeConnection).IntegerOrDefault("select [Format] from [Branch] where [ID] = @dimensionID", new SqlParameter("@dimensionID", dimensionID)) ?? 0);
        }

        private static int GetCategoryID(SqlConnection cubeConnection, int dimensionID)
        {
            // The lowest category ID is the one used; zero means the dimension has no categories.
            return new WrappedSqlConnection(cubeConnection).Integer("select isnull(min([ID]), 0) from [CategoryType] where [BranchID] = @dimensionID",
                new SqlParameter("@dimensionID", dimensionID));
        }

        private static string GetCategoryName(SqlConnection cubeConnection, int dimensionID, int categoryID)
        {
            return cubeConnection.String("select [Name] from [CategoryType] where [BranchID] = @dimensionID and [ID] = @categoryID",
                new SqlParameter("@dimensionID", dimensionID),
                new SqlParameter("@categoryID", categoryID));
        }

        private static int GetDimensionID(SqlConnection cubeConnection, string dimensionName)
        {
            // Zero stands for a dimension name that was not found.
            return cubeConnection.IntegerReturnZero("select [ID] from [Branch] where [Name] = @dimensionName", new SqlParameter("@dimensionName", dimensionName));
        }

        private static List<KeyValuePair<int, string>> GetResultsFromSqlQuery(SqlConnection cubeConnection, string sqlQuery)
        {
            // The first column must hold an int and the second is turned into text; a non-int ID
            // makes the cast throw.
            return cubeConnection.DataTable(sqlQuery).AsEnumerable().Select(r => new KeyValuePair<int, string>((int)r[0], r[1].ToString())).ToList();
        }

        private SqlConnection CreateCubeConnection(int databaseId)
        {
            // Opened before return, so callers own the connection and must dispose it, as each
            // caller does with using.
            var cubeConnection = new SqlConnection(this.RebatesContext.Master.Databases.GetConnectionString(databaseId));
            cubeConnection.Open();
            return cubeConnection;
        }
    }
}
