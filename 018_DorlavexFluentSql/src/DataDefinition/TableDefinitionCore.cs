/*
 * Shared state and SQL rendering for table objects: an identifier, a list of column definition
 * results, table hints and table options. It renders two forms: TableSourceSQL for use as a source
 * in a query (name plus an optional WITH hint list) and SQL, a CREATE TABLE statement with the
 * column list and optional WITH options. ToSQLOrError checks that columns exist and that every
 * column result succeeded before adding the closing semicolon, and Children exposes the parts as
 * ISQLElement values.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Functional;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
    /*  From BOL *

    CREATE TABLE
	    [ database_name . [ schema_name ] . | schema_name . ] 
	    table_name ( { <column_definition> 
		    | <computed_column_definition> 
		    | <table_constraint> 
		} [ ,...n ] ) [ ; ]

    */
    /// <summary>Build a create table SQL statement</summary>
    public abstract class TableDefinitionCore : ITableSource
    {
        /// <summary>
        /// Fields are protected so subclasses can pass them on when building new table objects.
        /// </summary>
        protected readonly TableIdentifier _tableIdentifier;
        protected readonly List<IResult<ColumnDefinition, Error>> _columnDefinitions;
        protected readonly List<TableHint> _hints;
        protected readonly List<TableOption> _options;

        internal TableDefinitionCore(
            TableIdentifier tableIdentifier,
            IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions,
            IEnumerable<TableHint> hints,
            IEnumerable<TableOption> options
        )
        {
            _tableIdentifier = tableIdentifier;
            // The sequences are copied into new lists here, so changes the caller later makes to
            // its sequences do not show up in this object.
            _columnDefinitions = columnDefinitions.ToList();
            _hints = hints.ToList();
            _options = options.ToList();
        }

        public string TableSourceSQL
        {
            get
            {
                Maybe<string> hints;
                if( _hints.Any() )
                    hints = "WITH (" + string.Join(", ", _hints.Select( h => h.SQL )) + ")";
                else
                    hints = Maybe<string>.None;

                // Choose drops the None entries, so without hints this is just the identifier SQL;
                // with two hints it reads as the identifier, a space, then WITH (h1, h2).
                var sql = new List<Maybe<string>> { _tableIdentifier.SQL, hints }.Choose();
                return string.Join( " ", sql ) ?? "";
            }
        }

        /// <summary>
        /// Virtual so subclasses can render something other than the CREATE statement.
        /// </summary>
        public virtual string SQL => CreateSQL;

        private string CreateSQL
        {
            get
            {
                Maybe<string> options;
                if (_options.Count == 0)
                    options = Maybe<string>.None;
                else
                    options = "WITH (" + string.Join(", ", _options.Select(o => o.SQL)) + ")";

                // With options present the statement has two parts, joined onto two lines by the "
                // \r\n" separator below.
                var sql = new List<Maybe<string>>
                              {
                                  "CREATE TABLE " + _tableIdentifier.SQL + " " + GetColumnListSQL(),
                                  options
                              }.Choose();

                return string.Join( " \r\n", sql ) ?? "";
            }
        }

        /// <summary>
        /// Columns are rendered through their ToSQLOrError, so a failed result still contributes
        /// text to the list.
        /// </summary>
        private string GetColumnListSQL()
        {
            if (!_columnDefinitions.Any())
            {
                // With no columns the statement ends after the table name and a trailing space.
                return string.Empty;
            }
            // Up to three columns stay on one line, e.g. "( a, b )"; four or more put each column
            // on its own indented line between "(" and ")" on separate lines.
            string newlines = _columnDefinitions.Count() > 3 ? "\r\n" : " ";
            var colDefs = string.Join("," + newlines, _columnDefinitions.Select(c => c.ToSQLOrError()));
            return "(" + newlines + colDefs.IndentIfMultiLine() + newlines + ")";
        }

        /// <summary>
        /// The empty-column check comes first, so a table without columns returns its own error
        /// message rather than a combined one.
        /// </summary>
        public string ToSQLOrError()
        {
            if( !_columnDefinitions.Any() )
                return "-- SQL Error: " + TableMustHaveColumnDefintions.Message;

            // Combine merges all column results; the messages of all failed columns are joined
            // with spaces into one Error.
            var errors = _columnDefinitions.Combine(e => new Error(string.Join(" ", e)));
            if (errors.IsFailure)
                return "-- SQL Error: " + errors.Error.Message;

            return CreateSQL + ";";
        }

        internal static Error TableMustHaveColumnDefintions => new Error("Create table statement must have column definitions.");

        /// <summary>
        /// With no columns this returns the bare CREATE text without the error comment that
        /// ToSQLOrError would give.
        /// </summary>
        public override string ToString()
        {
            if (!_columnDefinitions.Any()) return SQL;

            return ToSQLOrError();
        }

        /// <summary>
        /// Order is identifier, then successful columns, then hints, then options; failed column
        /// results are left out.
        /// </summary>
        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _tableIdentifier;

                foreach( var c in _columnDefinitions )
                    if( c.IsSuccess )
                        yield return c.Value;

                foreach( var h in _hints)
                    yield return h;

                foreach( var o in _options)
                    yield return o;
            }
        }
    }
}
