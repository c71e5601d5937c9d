/*
 * A table whose identifier already carries an alias, built with no hints and no options. With
 * moves the aliased identifier, the column definitions and the options into a TableWithHints
 * together with the given hints.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Query
{
    public class TableAliased : Table
    {
        internal TableAliased(TableIdentifier tableIdentifier, Identifier alias,
            IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions) : base(
            tableIdentifier.WithAlias(alias), columnDefinitions, Enumerable.Empty<Query.TableHint>(), Enumerable.Empty<TableOption>())
        {

        }

        /// <summary>
        /// Passes the table's existing options along, and the new hints replace the empty hint list
        /// that the constructor set.
        /// </summary>
        public TableWithHints With(params TableHint[] hints)
        {
            return new TableWithHints(_tableIdentifier, _columnDefinitions, hints, _options);
        }
    }
}
