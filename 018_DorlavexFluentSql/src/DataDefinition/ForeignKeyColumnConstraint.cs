/*
 * Column REFERENCES constraint naming another column's table and column. It renders as REFERENCES
 * table ( column ), with spaces inside the parentheses, and the referenced column is its only
 * child.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class ForeignKeyColumnConstraint : Constraint
    {
        private readonly Column _column;

        public ForeignKeyColumnConstraint(Column column)
        {
            _column = column;
        }

        public override string SQL => $"REFERENCES {_column.TableShortIdentifier} ( {_column.ColumnName} )";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _column;
            }
        }
    }
}
