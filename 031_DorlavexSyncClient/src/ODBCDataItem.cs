using Dorlavex.Sync.Client.ColumnInfoDetection;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Shared.Extensions;
using Shared.Logging.Logger;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using static Dorlavex.Sync.Client.DataItems.Branding;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Represents one configured database connection; its children are ODBCTableDataItem entries,
    /// one per matching table or view, rebuilt on each UpdateChildren.
    /// </summary>
    public class ODBCDataItem : DataItemCollection, IHasDatabaseDetails
    {
        /// <summary>
        /// Leading name segments, compared lowercased, that ProcessDatabaseObjects strips before
        /// checking for the branding prefix, so "vw_&lt;prefix&gt;Sales" still matches.
        /// </summary>
        internal static List<string> IgnoredObjectPrefixes = new List<string> { "v", "vw", "tbl" };
        private DatabaseProperties _databaseProperties;

        public ODBCDataItem()
        {
        }

        public ODBCDataItem(DatabaseProperties databaseProperties) : this()
        {
            DatabaseProperties = databaseProperties;
        }

        /// <summary>
        /// Database properties (connection string, database type, etc)
        /// </summary>
        public DatabaseProperties DatabaseProperties
        {
            get
            {
                // Created lazily so callers can read properties such as DatabaseType without a
                // null check; the default instance is kept and reused.
                if (_databaseProperties == null)
                    _databaseProperties = new DatabaseProperties();
                return _databaseProperties;
            }
            set { _databaseProperties = value; }
        }

        /// <summary>
        /// Used to display an encrypted connection string when you hot click an Odbc DataItem in configurator
        /// </summary>
        public string EncryptedConnectionString { get; set; }

        /// <summary>
        /// Salt for encryption of the connection string
        /// </summary>
        public string Salt { get; set; }

        /// <summary>
        /// Title of the data item (to be shown in branded Configurator)
        /// </summary>
        public override string Title
        {
            get { return Utilities.GenerateTitle(DatabaseProperties, true); }
        }

        /// <summary>
        ///     Refreshes the Odbc Table data items by getting the list of tables and/or views from the populated Data Source and
        ///     using the resulting table/view names to create a list of Odbc Table data items
        /// </summary>
        public override void UpdateChildren(ILogger logger, IParametersProvider parametersProvider)
        {
            // The order matters: the fresh list drives both adding or renaming children and
            // removing stale ones. RemoveObseleteDatabaseObjects has to see the list after
            // ProcessDatabaseObjects has filtered it, so objects dropped by the filter lose their
            // children as well.
            var databaseObjects = GetDatabaseObjects(DatabaseProperties.DatabaseType, logger, parametersProvider);
            ProcessDatabaseObjects(databaseObjects, logger, parametersProvider);
            RemoveObseleteDatabaseObjects(databaseObjects);
        }

        /// <summary>
        /// Validation: For this Data Item to be valid, we must have a non-empty connection string
        /// </summary>
        public override (bool isValid, string errorMessage) Validate(IParametersProvider parametersProvider)
        {
            if (String.IsNullOrWhiteSpace(DatabaseProperties.ConnectionString))
            {
                return (false, "No connection string provided.");
            }

            return (true, null);
        }

        private static string GetDatabaseQuery(string databaseType, string connectionDatabase = null)
        {
            // An underscore is a single-character wildcard in LIKE, so it is escaped to match
            // literally. Only the SQL Server query declares the ESCAPE character; the MySQL query
            // relies on backslash being its default escape.
            var prefix = DataItemFileOrTablePrefix.Replace("_", "\\_");

            // this makes the SQL Server/MySQL LIKE comparison case-insensitive
            switch (databaseType)
            {
                case (DatabaseTypes.SQLServer):
                    // The match is a substring match anywhere in the name, not just at the start;
                    // ProcessDatabaseObjects narrows it to names that begin with the prefix.
                    return "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE LOWER(TABLE_NAME) LIKE '%" + prefix + "%' ESCAPE '\\'";
                case (DatabaseTypes.MySQL):
                    // Restricts the result to the connection's current database. Backslashes and
                    // quotes are doubled so the name stays inside the string literal. If the
                    // database name is null, the comparison is against an empty string.
                    return "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE LOWER(TABLE_NAME) LIKE '%" + prefix + "%' AND TABLE_SCHEMA = '" + connectionDatabase?.Replace("\\", "\\\\").Replace("'", "''") + "'";
                case (DatabaseTypes.Oracle):
                    // Oracle uses the raw prefix with LOWER on both sides and no escape, so an
                    // underscore in the prefix still acts as a wildcard here.
                    return "SELECT TNAME FROM TAB WHERE TABTYPE IN ('VIEW', 'TABLE') AND LOWER(TNAME) LIKE LOWER('%" + DataItemFileOrTablePrefix + "%')";
            }
            // Custom connections reach this point only after being mapped to a concrete type by
            // Utilities.GetDatabaseTypeFromCustomConnection.
            throw new ArgumentOutOfRangeException("No database query implemented for database type " + databaseType);
        }

        private static List<string> ProcessMySQLObjects(string dbConnection, string databaseType, ILogger logger)
        {
            var databaseObjects = new List<string>();

            logger.Debug($"Connecting to {DatabaseTypes.MySQL}.");
            using (var databaseConnection = new OdbcConnection(dbConnection))
            {
                databaseConnection.Open();
                // The database name is read after Open, when the driver has resolved which
                // database the connection is using.
                using (var dbCommand = new OdbcCommand(GetDatabaseQuery(databaseType, databaseConnection.Database), databaseConnection))
                using (var dataReader = dbCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        databaseObjects.Add(dataReader.GetValue(0).ToString());
                    }
                }
            }
            return databaseObjects;
        }

        private static List<string> ProcessOracleObjects(string dbConnection, string databaseType, ILogger logger)
        {
            var databaseObjects = new List<string>();

            logger.Debug("Connecting to ODP.NET.");
            using (var databaseConnection = new Oracle.ManagedDataAccess.Client.OracleConnection(dbConnection))
            {
                databaseConnection.Open();
                using (var dbCommand = new Oracle.ManagedDataAccess.Client.OracleCommand(GetDatabaseQuery(databaseType), databaseConnection))
                using (var dataReader = dbCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        databaseObjects.Add(dataReader.GetValue(0).ToString());
                    }
                }
            }
            return databaseObjects;
        }

        private static List<string> ProcessSQLServerObjects(string dbConnection, string databaseType, ILogger logger)
        {
            logger.Debug("Connecting to SQL.");
            using (var databaseConnection = new SqlConnection(dbConnection))
            {
                databaseConnection.Open();
                return databaseConnection.List<string>(GetDatabaseQuery(databaseType));
            }
        }

        /// <summary>
        /// Get a list of tables and/or views in the database
        /// </summary>
        /// <returns>List of database objects that meet the branding prefix convention</returns>
        private List<string> GetDatabaseObjects(string databaseType, ILogger logger, IParametersProvider parametersProvider)
        {
            var databaseObjects = new List<string>();
            try
            {
                // Parameters are substituted into the stored connection string before any
                // connection is made.
                string dbConnection = DatabaseProperties.GetConnectionStringUsingParameters(parametersProvider);
                switch (databaseType)
                {
                    case (DatabaseTypes.Custom):
                        databaseObjects = ProcessCustomObjects(dbConnection, databaseType, logger);
                        break;
                    case (DatabaseTypes.SQLServer):
                        databaseObjects = ProcessSQLServerObjects(dbConnection, databaseType, logger);
                        break;
                    case (DatabaseTypes.MySQL):
                        databaseObjects = ProcessMySQLObjects(dbConnection, databaseType, logger);
                        break;
                    case (DatabaseTypes.Oracle):
                        databaseObjects = ProcessOracleObjects(dbConnection, databaseType, logger);
                        break;
                    default:
                        throw new Exception("The database engine for '" + Name + "' is not supported for Database data items.");
                }
                return databaseObjects;
            }
            catch (Exception ex)
            {
                // Every failure, including an unsupported type, is wrapped with the database name
                // so the caller's log shows which source failed.
                throw new Exception("Unable to get database objects for ODBCDataItem [" + DatabaseProperties.DatabaseName + "].", ex);
            }
        }

        private List<string> ProcessCustomObjects(string dbConnection, string databaseType, ILogger logger)
        {
            var databaseObjects = new List<string>();
            //custom connections can be SQLServer or MySQL
            databaseType = Utilities.GetDatabaseTypeFromCustomConnection(DatabaseProperties);
            logger.Debug($"Connecting to {DatabaseTypes.Custom}.");
            using (var databaseConnection = new OdbcConnection(dbConnection))
            {
                databaseConnection.Open();
                using (var dbCommand = new OdbcCommand(GetDatabaseQuery(databaseType, databaseConnection.Database), databaseConnection))
                using (var dataReader = dbCommand.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        databaseObjects.Add(dataReader.GetValue(0).ToString());
                    }
                }
            }
            return databaseObjects;
        }

        /// <summary>
        /// Process the list of tables from the data source connection to the data model
        /// </summary>
        private void ProcessDatabaseObjects(List<string> databaseObjects, ILogger logger, IParametersProvider parametersProvider)
        {
            try
            {
                //remove the _TBL_
                foreach (var table in databaseObjects.ToList())
                {
                    var resultingName = table;
                    // A name that contains no underscore is checked as it is. For example,
                    // "vw_<prefix>X" is checked as "<prefix>X".
                    if (table.IndexOf('_') >= 0 && IgnoredObjectPrefixes.Contains(table.ToLower().Substring(0, table.IndexOf('_'))))
                    {
                        resultingName = table.Substring(table.IndexOf('_') + 1);
                    }
                    if (!resultingName.StartsWith(DataItemFileOrTablePrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The loop works on a copy, so removing an entry from the list in the
                        // caller is safe during iteration. The caller's list is changed in place,
                        // and that change is what RemoveObseleteDatabaseObjects sees.
                        databaseObjects.Remove(table);
                    }
                }

                foreach (var dataObject in databaseObjects)
                {
                    string name = dataObject;
                    if (dataObject.StartsWith(DataItemFileOrTablePrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Only a leading prefix is trimmed. A name that matched only after its
                        // "vw_"/"tbl_" segment was stripped keeps both, for example Name +
                        // "_vw_<prefix>X".
                        name = name.Substring(DataItemFileOrTablePrefix.Length);
                    }

                    //Name all extracts consistently. I.e. use the name of the data source plus the name
                    //of the table, exactly as they are added and named on the source database.
                    name = Name + "_" + name;

                    //Windows native group names have the word "Split" within quotes; move "split_" to the front of the name.
                    if (name.ToLower().Contains("split_"))
                    {
                        // Removes every occurrence of "split_" in any case, including any inside
                        // the source name, and puts one lowercase "split_" at the front.
                        name = "split_" + Regex.Replace(name, "split_", "", RegexOptions.IgnoreCase);
                    }

                    // Children are matched by their raw source object name rather than by display
                    // name, so a renamed source or prefix updates the existing child instead of
                    // creating a duplicate. The cast assumes every child is an ODBCTableDataItem.
                    var existingDataItems = Children.Where(ds => ((ODBCTableDataItem)ds).DataObjectName == dataObject);

                    if (existingDataItems.Any())
                    {
                        //Data item(s) of this name already exists. This could be arise from a previous UpdateChildrenFromDataSource().
                        //We want to update them rather than creating a new one.
                        foreach (var item in existingDataItems)
                        {
                            ((ODBCTableDataItem)item).Name = name;
                            ((ODBCTableDataItem)item).DatabaseProperties = DatabaseProperties;
                        }
                        continue;
                    }

                    //Data item of that name does not already exist. I.e. A new table was popped up that wasn't referenced in the previous update
                    var dataItem = new ODBCTableDataItem
                    {
                        DatabaseProperties = DatabaseProperties,
                        DataObjectName = dataObject,
                        Name = name,
                        IsFromDatabase = true,
                    };
                    // ODBCTableDataItem.Validate always returns valid, so in practice every new
                    // object is added.
                    var result = dataItem.Validate(parametersProvider);
                    if (result.isValid)
                    {
                        AddChild(dataItem);
                    }
                    else
                    {
                        logger.Warn($"Table/view '{dataObject}' from ODBC data source '[{DatabaseProperties.DatabaseName}]' is invalid: {result.errorMessage}");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error processing data objects for ODBCDataItem [" + DatabaseProperties.DatabaseName + "].", ex);
            }
        }

        /// <summary>
        /// Remove the database objects that aren't there anymore.
        /// </summary>
        private void RemoveObseleteDatabaseObjects(List<string> databaseObjects)
        {
            // Iterates over a copy because the loop removes items from Children.
            foreach (var dataItem in Children.ToList())
            {
                if (!databaseObjects.Contains(((ODBCTableDataItem)dataItem).DataObjectName))
                {
                    Children.Remove(dataItem);
                }
            }
        }
    }
}
