/*
 * Builds INSERT, UPDATE and SELECT-list SQL text for one table from a list of DatabaseProperty
 * column descriptions, where a column's Alias, when set, names both its SQL parameter and its
 * result column.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Data.Repositories
{
    public class DatabaseProperties
    {
        private readonly string _databaseAlias;
        private readonly string _databaseName;
        private readonly List<DatabaseProperty> _properties;

        internal DatabaseProperties(
            string databaseName,
            string databaseAlias,
            List<DatabaseProperty> properties)
        {
            _databaseName = databaseName;
            _databaseAlias = databaseAlias;
            _properties = properties;
        }

        /// <summary>
        /// With skipKeys true the key columns are left out, for tables that generate them; the
        /// statement ends with SELECT SCOPE_IDENTITY() so running it returns the new identity.
        /// </summary>
        public string GetInsertionString(bool skipKeys = true)
        {
            var key = _properties.Find(property => property.Key);

            var properties = skipKeys ? _properties.Where(property => !property.Key) : _properties;

            var columnNamesString = Utilities.Join(properties.Select(property => property.ColumnName), ", ");
            var parameterNamesString = Utilities.Join(properties.Select(property => "@" + property.AliasOrColumnName()), ", ");

            return
            $@"INSERT INTO {_databaseName}  
                ({columnNamesString}) 
                VALUES ({parameterNamesString})
            SELECT SCOPE_IDENTITY();";
        }

        public string GetUpdateString()
        {
            // Single throws unless exactly one property is marked as key. Example: key ID plus
            // column Note with alias Body gives UPDATE T SET [Note] = @Body WHERE [ID] = @ID; key
            // and SkipUpdate columns never appear in SET.
            var key = _properties.Single(property => property.Key);

            var updatePropertiesString = Utilities.Join(_properties.Where(property => !property.Key && !property.SkipUpdate)
                .Select(property => "[" + property.ColumnName + "] = @" + property.AliasOrColumnName()), ", ");

            return
            $@"UPDATE {_databaseName}  
                SET {updatePropertiesString}
                WHERE [{key.ColumnName}] = @{key.AliasOrColumnName()}";
        }

        /// <summary>
        /// Joins the selection strings of all columns not marked SkipSelect, each prefixed with the
        /// table alias given at construction.
        /// </summary>
        internal string SelectAllPropertiesString()
        {
            return Utilities.Join(_properties.Where(property => !property.SkipSelect)
                                             .Select(property => property.GetSelectionString(_databaseAlias)), ", ");
        }
    }
}
