/*
 * Wraps a result DataColumn together with the query's property lists and custom column
 * definitions, and classifies the column as either a property or a measure. The constructor
 * rejects null inputs and finds the custom column whose Header equals the column name. When such a
 * column exists, it also gathers every custom column in the same Group. The classification is not
 * cached; it is recomputed from the column name on each access, using case-sensitive string
 * comparisons.
 */
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.QueryModels;

using static System.String;

namespace Dorlavex.Query.Finance.Statement
{
    /// <summary>
    /// This class represents all the logic and derived state depending on a datacolumn
    /// </summary>
    internal class Column: IColumn
    {
        public Column(DataColumn dataColumn, IList<QueryXml.PropertyList> queryProperties, IList<QueryXml.Column> queryCustomColumns)
        {
            DataColumn = dataColumn ?? throw new System.ArgumentNullException(nameof(dataColumn));
            QueryProperties = queryProperties ?? throw new System.ArgumentNullException(nameof(queryProperties));
            QueryCustomColumns = queryCustomColumns ?? throw new System.ArgumentNullException(nameof(queryCustomColumns));
            // SingleOrDefault returns null when no header matches and throws when two or more
            // custom columns share this column's name.
            AssociatedCustomColumn = QueryCustomColumns.SingleOrDefault(col => col.Header == DataColumn.ColumnName);

            if (AssociatedCustomColumn == null)
            {
                // Leaving early means SameGroupCustomColumns stays null for columns that have no
                // associated custom column.
                return;
            }

            // The sequence is lazy and includes the associated column itself, since it trivially
            // shares its own Group.
            SameGroupCustomColumns = QueryCustomColumns.Where(c => c.Group == AssociatedCustomColumn.Group);
        }

        public QueryXml.Column AssociatedCustomColumn { get; private set; }

        public string ColumnName => DataColumn.ColumnName;

        public bool IsMeasure => !IsProperty;

        /// <summary>
        /// The checks run cheapest first: the literal "Code", then level join columns, then a scan
        /// of every property name in all property lists.
        /// </summary>
        public bool IsProperty
        {
            get
            {
                var result = DataColumn.ColumnName == "Code";

                if (result) return true;

                result = IsLevelJoinColumn;

                if (result) return true;

                result = QueryProperties.SelectMany(propList => propList.Properties).Select(prop => prop.Name).Contains(DataColumn.ColumnName);

                return result;
            }
        }

        private DataColumn DataColumn { get; }

        /// <summary>
        /// Level join columns are those whose name appears in the level-number string set.
        /// </summary>
        private bool IsLevelJoinColumn => Constants.AllPossibleLevelNumbersAsStrings.Contains(DataColumn.ColumnName);

        private IList<QueryXml.Column> QueryCustomColumns { get; }

        private IList<QueryXml.PropertyList> QueryProperties { get; }

        private IEnumerable<QueryXml.Column> SameGroupCustomColumns { get; }
    }
}
