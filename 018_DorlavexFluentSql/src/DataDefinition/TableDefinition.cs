/*
 * The Table subtype returned by Table.Create, carrying a table identifier with no alias and the
 * column list. Its methods do not change the instance: each returns a new table object built from
 * the same identifier and columns, with either an alias, hints or options added.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class TableDefinition: Table
    {
        internal TableDefinition(
            Maybe<Identifier> database,
            Maybe<Identifier> schema,
            Identifier tableOrView,
            IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions)
            : this( new TableIdentifier(database, schema, tableOrView, Maybe<Identifier>.None), 
                  columnDefinitions )
        {}

        /// <summary>
        /// Both constructors end here, and hints and options are always empty at this point.
        /// </summary>
        internal TableDefinition( TableIdentifier tableIdentifier, IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions)
            : base( tableIdentifier, columnDefinitions, Enumerable.Empty<TableHint>(), Enumerable.Empty<TableOption>() )
        {}

        /// <summary>
        /// The alias goes to TableAliased together with the unaliased identifier and the current
        /// column list.
        /// </summary>
        public TableAliased As( Identifier alias)
            => new TableAliased(_tableIdentifier, alias, _columnDefinitions );

        /// <summary>
        /// The options passed along are this instance's, which are always empty for a
        /// TableDefinition.
        /// </summary>
        public TableWithHints With( params TableHint[] hints)
            => new TableWithHints(_tableIdentifier, _columnDefinitions, hints, _options );

        /// <summary>
        /// The hints passed along are this instance's, which are always empty for a
        /// TableDefinition.
        /// </summary>
        public TableWithOptions With( params TableOption[] options)
            => new TableWithOptions(_tableIdentifier, _columnDefinitions, _hints, options );
    }
}
