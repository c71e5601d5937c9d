/*
 * Builds INSERT statements in two forms: a VALUES list, or a query whose rows are inserted.
 * Insert.Into fixes the table and an optional column list; Values or Select then creates an
 * InsertStatement subclass that the shared base renders as INSERT INTO, the optional column list
 * and the form-specific row source. Values checks the row against the column count and returns
 * errors as failed results, and a further Values call hands the new row to the table value
 * constructor's WithValues. The extension classes let each step be chained on a result, so an
 * earlier failure flows through to ToSQLOrError, which prints it as an SQL comment.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class Insert
    {
        private readonly Table _table;
        /// <summary>
        /// Empty when no columns were given; then the column list is left out of the SQL and row
        /// width is not checked.
        /// </summary>
        private readonly List<Identifier> _columnNames;

        public static Insert Into(Table table)
        {
            return new Insert(table, new List<Identifier>());
        }

        /// <summary>
        /// Into(t, a, b) gives two columns, and each later Values call must then pass exactly two
        /// expressions.
        /// </summary>
        public static Insert Into(Table table, params Identifier[] columnNames)
        {
            return new Insert(table, columnNames);
        }

        private Insert(Table table, IEnumerable<Identifier> columnNames)
        {
            _table = table;
            _columnNames = columnNames.ToList();
        }

        public Result<InsertWithTableValue, Error> Values(params RowValueExpression[] expressions)
        {
            // Values() with no arguments fails before any statement is built.
            if (expressions.Length == 0)
            {
                return InsertWithTableValue.RowValueExpressionListCantBeEmpty;
            }

            // The values passed make one row, so the check compares that row's width with the
            // number of columns. It applies only when columns were listed.
            if (_columnNames.Count > 0 && expressions.Length != _columnNames.Count)
            {
                return InsertWithTableValue.RowValueExpressionListMustMatchSize;
            }

            // The implicit conversion to Result wraps the new statement as a success.
            return new InsertWithTableValue(_table, _columnNames, new TableValueConstructor(expressions));
        }

        /// <summary>
        /// Map keeps a failed query's error and builds the statement only from a successful query
        /// expression.
        /// </summary>
        public IResult<InsertWithDerivedTable, Error> Select<T>(IResult<T, Error> derivedTable) where T : QueryExpression
        {
            return derivedTable.Map(dt => new InsertWithDerivedTable(_table, _columnNames, dt));
        }
    }

    public static class InsertResultExtensions
    {
        /// <summary>
        /// Bind skips the call when an earlier step failed and carries its error forward.
        /// </summary>
        public static IResult<InsertWithTableValue, Error> Values(this IResult<Insert, Error> result, params RowValueExpression[] expressions)
        {
            return result.Bind(r => r.Values(expressions));
        }

        public static IResult<InsertWithDerivedTable, Error> Select<T>(this IResult<Insert, Error> result, Result<T, Error> derivedTable) where T : QueryExpression
        {
            return result.Bind(r => r.Select(derivedTable));
        }
    }

    public abstract class InsertStatement : ISQLElement
    {
        protected readonly Table _table;
        protected readonly List<Identifier> _columnNames;

        internal InsertStatement(Table table, IEnumerable<Identifier> columnNames)
        {
            _table = table;
            // ToList copies the columns, so the caller's sequence can change without affecting the
            // statement.
            _columnNames = columnNames.ToList();
        }

        public string SQL
        {
            get
            {
                // Columns are joined with comma-space in their string forms inside parentheses,
                // after a tab: two columns give a tab, then (first, second). With none, the Maybe
                // is empty and the line is omitted.
                var cnPart = _columnNames.Any() ? "\t(" + string.Join(", ", _columnNames) + ")" : Maybe<string>.None;

                var parts = new List<Maybe<string>>
                {
                    "INSERT INTO " + _table.QualifiedName,
                    cnPart,
                    ValuesProviderSQL
                };

                // Choose drops absent parts and the rest are joined by a space and CRLF; the
                // semicolon is added here, so unlike DeleteStatementCore.SQL this text is already
                // terminated.
                return string.Join(" \r\n", parts.Choose()) + ";";
            }
        }

        /// <summary>
        /// Each subclass supplies its row source here: the VALUES text or the query text.
        /// </summary>
        protected abstract Maybe<string> ValuesProviderSQL { get; }

        public override string ToString()
        {
            return SQL;
        }

        public abstract IEnumerable<ISQLElement> Children { get; }
    }

    public class InsertWithDerivedTable : InsertStatement
    {
        private readonly QueryExpression _derivedTable;

        internal InsertWithDerivedTable(Table table, IEnumerable<Identifier> columnNames, QueryExpression derivedTable) : base(table, columnNames)
        {
            _derivedTable = derivedTable;
        } 

        internal static Error DerivedTableCannotBeNull => new Error("Derived table cannot be null.");

        /// <summary>
        /// The query's own SQL text becomes the row source, following the column list.
        /// </summary>
        protected override Maybe<string> ValuesProviderSQL => _derivedTable.SQL;

        /// <summary>
        /// Yields the table, each column in order, then the query.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _table;
                foreach (var cn in _columnNames)
                    yield return cn;

                yield return _derivedTable;
            }
        }
    }

    public static class InsertWithDerivedTableResultExtensions
    {
        /// <summary>
        /// SQL already ends with a semicolon, so success needs nothing added; failure becomes an
        /// SQL line comment with the error message.
        /// </summary>
        public static string ToSQLOrError(this IResult<InsertWithDerivedTable, Error> result)
        {
            if (result.IsFailure)
                return "-- SQL Error: " + result.Error.Message;

            return result.Value.SQL;
        }
    }

    public class InsertWithTableValue : InsertStatement
    {
        protected readonly TableValueConstructor _tableValueConstructor;

        internal InsertWithTableValue(Table table, IEnumerable<Identifier> columnNames, TableValueConstructor tableValueConstructor) : base(table, columnNames)
        {
            _tableValueConstructor = tableValueConstructor;
        }

        /// <summary>
        /// Adds a row to a statement that already has one: the same empty and width checks as
        /// Insert.Values run first, then a new statement is built from what WithValues returns, and
        /// a failure there is passed on.
        /// </summary>
        public IResult<InsertWithTableValue, Error> Values(params RowValueExpression [] expressions)
        {
            if (expressions.Length == 0)
            {
                // The cast is needed because the return type is the IResult interface, while Error
                // converts only to the concrete Result type.
                return (Result<InsertWithTableValue, Error>)RowValueExpressionListCantBeEmpty;
            }

            if (_columnNames.Count > 0 && expressions.Length != _columnNames.Count)
            {
                return (Result<InsertWithTableValue, Error>)RowValueExpressionListMustMatchSize;
            }

            return _tableValueConstructor.WithValues(expressions).Map(tvc => new InsertWithTableValue(_table, _columnNames, tvc));
        }

        /// <summary>
        /// Each access builds a new Error; Insert.Values returns these same errors for its checks.
        /// </summary>
        internal static Error RowValueExpressionListCantBeEmpty => new Error("Row value expression list cannot be empty.");
        internal static Error RowValueExpressionListMustMatchSize => new Error("Row value expression list must be the same size as the column list.");

        protected override Maybe<string> ValuesProviderSQL => _tableValueConstructor.SQL;

        /// <summary>
        /// Same order as the query form: table, columns, then the table value constructor.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _table;
                foreach (var cn in _columnNames)
                    yield return cn;

                yield return _tableValueConstructor;
            }
        }
    }

    public static class InsertWithTableValueResultExtensions
    {
        /// <summary>
        /// Bind skips the call when an earlier step failed, so a chain of Values calls stops at the
        /// first error.
        /// </summary>
        public static IResult<InsertWithTableValue, Error> Values(this IResult<InsertWithTableValue, Error> result, params RowValueExpression[] expressions)
        {
            return result.Bind(insert => insert.Values(expressions));
        }

        public static string ToSQLOrError(this IResult<InsertWithTableValue, Error> result)
        {
            if (result.IsFailure)
                return "-- SQL Error: " + result.Error.Message;

            return result.Value.SQL;
        }
    }
}
