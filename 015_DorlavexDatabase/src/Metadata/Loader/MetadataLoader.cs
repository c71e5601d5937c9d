/*
 * Supplies the common way metadata is read. A subclass names a table, its columns and optional
 * WHERE and ORDER BY clauses, and maps each row to a model. Load runs one SELECT, maps every row
 * and then lets the subclass adjust the whole list. The static helpers probe for the optional
 * GlobalID and SortOrder columns and report false when the probe itself fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Logging;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader
{
    internal static class MetadataLoader
    {
        public static bool GlobalIdentifiersExistForTable(IWrappedSqlConnection databaseConnection, string tableName)
        {
            try
            {
                return databaseConnection.ColumnExists(tableName, "GlobalID");
            }
            catch (SqlExecutionException)
            {
                return false;
            }
        }

        public static bool SortOrderColumnExistsForTable(IWrappedSqlConnection databaseConnection, string tableName)
        {
            try
            {
                return databaseConnection.ColumnExists(tableName, "SortOrder");
            }
            catch (SqlExecutionException)
            {
                return false;
            }
        }
    }

    internal abstract class MetadataLoader<T>
    {
        protected readonly IWrappedSqlConnection DatabaseConnection;
        private bool? _globalIdentifiersExist;

        protected abstract string TableName { get; }
        protected abstract string ColumnNames { get; }
        protected virtual string WhereClause => string.Empty;
        protected virtual string OrderByClause => string.Empty;

        protected MetadataLoader(IWrappedSqlConnection databaseConnection)
        {
            DatabaseConnection = databaseConnection;
        }

        protected abstract T MapRowToModel(DataRow dataRow);

        /// <summary>
        /// Probed on first use and cached, so each loader instance checks the GlobalID column at
        /// most once.
        /// </summary>
        private bool GlobalIdentifiersExist => _globalIdentifiersExist ?? (bool)(_globalIdentifiersExist = MetadataLoader.GlobalIdentifiersExistForTable(DatabaseConnection, TableName));
        protected Maybe<string> GlobalIDColumnName => GlobalIdentifiersExist ? (Maybe<string>)"GlobalID" : Maybe<string>.None;

        protected Guid? ParseGlobalID(DataRow dataRow)
        {
            // Returns null when the table has no GlobalID column or the value is DBNull; otherwise
            // it parses the value's text as a Guid.
            return GlobalIdentifiersExist && dataRow["GlobalID"] != DBNull.Value ? (Guid?)(new Guid(dataRow["GlobalID"].ToString())) : null;
        }

        public List<T> Load()
        {
            DataTable data;
            try
            {
                // Clauses are joined with single spaces, so with both clauses empty the text ends
                // in two spaces, which SQL ignores.
                data = DatabaseConnection.DataTable("SELECT " + ColumnNames + " FROM " + TableName + " " + WhereClause + " " + OrderByClause);
            }
            catch (SqlExecutionException)
            {
                // A failed query yields an empty list, so callers cannot tell a missing table from
                // an empty one.
                return new List<T>();
            }

            var metadataCollection = data.Rows
                .OfType<DataRow>()
                .Select(row => MapRowToModel(row))
                .ToList();

            // Post-processing is skipped for an empty result, so overrides never see an empty
            // list.
            if(metadataCollection.Any())
            {
                PostProcessMetadataCollection(metadataCollection);
            }

            return metadataCollection;
        }

        protected virtual void PostProcessMetadataCollection(List<T> metadataCollection)
        {

        }
    }
}
