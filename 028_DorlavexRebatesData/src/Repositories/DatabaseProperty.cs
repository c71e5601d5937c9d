/*
 * Describes one table column for the SQL text built by DatabaseProperties: its name, an optional
 * alias used for parameters and result columns, an optional format string wrapped around the
 * column, and flags for key, select and update.
 */
namespace Dorlavex.Rebates.Data.Repositories
{
    public class DatabaseProperty
    {
        public DatabaseProperty(
            string columnName,
            string alias = "",
            string manipulation = "",
            bool key = false,
            bool skipSelect = false,
            bool skipUpdate = false)
        {
            ColumnName = columnName;
            Alias = alias;
            Manipulation = manipulation;
            Key = key;
            SkipSelect = skipSelect;
            SkipUpdate = skipUpdate;
        }

        public string Alias { get; }
        public string ColumnName { get; }
        public bool Key { get; }
        public string Manipulation { get; }
        public bool SkipSelect { get; }
        public bool SkipUpdate { get; }

        public string AliasOrColumnName()
        {
            return Alias.Length > 0 ? Alias : ColumnName;
        }

        /// <summary>
        /// Alias, Manipulation and tableAlias must be non-null, since their Length is read.
        /// Example: table alias a, column Amt, Manipulation SUM({0}), Alias Total gives SUM(a.Amt)
        /// as 'Total'; with all three empty it is just Amt.
        /// </summary>
        public string GetSelectionString(string tableAlias)
        {
            var propertyString = tableAlias.Length > 0 ? tableAlias + "." + ColumnName : ColumnName;
            var aliasString = Alias.Length > 0 ? " as '" + Alias + "'" : "";

            return Manipulation.Length > 0
                ? string.Format(Manipulation, propertyString) + aliasString
                : propertyString + aliasString;
        }
    }
}
