/*
 * A Table variant built with explicit hints and options; the constructor passes every argument to
 * Table unchanged and adds no behavior.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;

namespace Dorlavex.FluentSql.Query
{
    public class TableWithHints : Table
    {
        internal TableWithHints(TableIdentifier tableIdentifier, IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions,
            IEnumerable<TableHint> hints, IEnumerable<TableOption> options) : base(tableIdentifier, columnDefinitions, hints, options)
        {

        }
    }
}
