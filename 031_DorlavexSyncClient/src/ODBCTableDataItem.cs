using System;
using Shared.Logging.Logger;
using Dorlavex.Sync.Client.ParametersProvider;
using Column = Dorlavex.Sync.Client.Column;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Data Item for Odbc data sources. Holds data about a table within a data source,
    /// such as name, group, type, etc.
    /// </summary>
    public class ODBCTableDataItem : ODBCQueryDataItem
    {
        /// <summary>
        /// The raw table or view name as reported by the database; ODBCDataItem uses it as the
        /// matching key between refreshes.
        /// </summary>
        public string DataObjectName { get; set; }

        public override string Query
        {
            get
            {
                if (DBType != null)
                {
                    // Each dialect quotes the identifier in its own way, and closing quote
                    // characters are doubled. Oracle names are used unquoted, so case folding
                    // follows Oracle's rules.
                    if (string.Equals(DBType, DatabaseTypes.MySQL, StringComparison.OrdinalIgnoreCase)) return "SELECT * FROM `" + DataObjectName?.Replace("`", "``") + "`";
                    if (string.Equals(DBType, DatabaseTypes.Oracle, StringComparison.OrdinalIgnoreCase)) return "SELECT * FROM " + DataObjectName;
                }
                // The default, used for SQL Server and any other type, is bracket quoting with "]"
                // doubled.
                return "SELECT * FROM [" + DataObjectName?.Replace("]", "]]") + "]";
            }
        }

        public override (bool isValid, string errorMessage) Validate(IParametersProvider parametersProvider)
        {
            return (true, null); //Ignore the inherited validation as we know we'll be populating this item with a valid connection string
        }
    }
}
