using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Query
{
    /// <summary>
    /// Provides static methods for constructing SELECT clause statements.
    /// </summary>
    public static class Select
    {
        /// <summary>
        /// Returns all rows for the defined set of columns, restricted to the top number of rows.
        /// </summary>
        /// <param name="expression">The maximum number of rows to select from the result set.</param>
        /// <returns>A chainable <see cref="SelectTopClause"/> instance.</returns>
        public static SelectTopClause Top(long expression) => new SelectTopClause(new TopClause(expression));

        /// <summary>
        /// Returns all rows for the defined set of columns, restricted to the top percentage of rows.
        /// </summary>
        /// <param name="expression">The maximum percentage of rows to select from the result set.</param>
        /// <returns>A chainable <see cref="SelectTopClause"/> instance.</returns>
        public static SelectTopClause Top(Units.Percentage expression) => new SelectTopClause(new TopClause(expression));

        /// <summary>
        /// Returns all rows for the defined set of columns.
        /// </summary>
        /// <param name="expressions">A sequence of expressions or column identifiers to select.</param>
        /// <returns>A complete <see cref="SELECT"/> statement.</returns>
        public static IResult<SelectClauseStandalone, Error> All(params SelectListExpression[] expressions)
            => Select.CreateSelectClause(CSharpFunctionalExtensions.Maybe<SelectTopClause>.None, false, expressions);

        /// <summary>
        /// Returns distinct rows for the defined set of columns.
        /// </summary>
        /// <param name="expressions">A sequence of expressions or column identifiers to select.</param>
        /// <returns>A complete <see cref="SELECT DISTINCT"/> statement.</returns>
        public static IResult<SelectClauseStandalone, Error> Distinct(params SelectListExpression[] expressions)
            => Select.CreateSelectClause(CSharpFunctionalExtensions.Maybe<SelectTopClause>.None, true, expressions);

        /// <summary>
        /// Shared entry point for All, Distinct and the TOP variants; top is None when no TOP
        /// clause was requested.
        /// </summary>
        internal static IResult<SelectClauseStandalone, Error> CreateSelectClause(CSharpFunctionalExtensions.Maybe<SelectTopClause> top, bool distinct, params SelectListExpression[] expressions)
        {
            // A null params array, as from Select.All(null), is treated as a single null
            // expression, which the SelectClause constructor turns into a NULL literal, so it
            // renders as SELECT NULL rather than failing.
            var expressionList = expressions ?? new SelectListExpression[] { null };

            // An empty list is reported as an error result here, before the SelectClause
            // constructor would throw an ArgumentException for the same condition.
            if (expressionList.Length == 0)
                return (CSharpFunctionalExtensions.Result<SelectClauseStandalone, Error>)SelectClause.SelectExpressionListCantBeEmpty;

            // A fresh statement starts with no common table expressions; they are added later
            // through WithCTE or WithCTEs.
            return (CSharpFunctionalExtensions.Result<SelectClauseStandalone, Error>)new SelectClauseStandalone(Enumerable.Empty<CommonTableExpression>().ToList(), top, distinct, expressionList);
        }
    }

    /// <summary>
    /// Represents a SELECT clause without a FROM clause.
    /// </summary>
    public class SelectClause : ISQLElement
    {
        /// <summary>
        /// None means no TOP clause; HasTopClause compares against this value.
        /// </summary>
        private readonly CSharpFunctionalExtensions.Maybe<SelectTopClause> _top;
        private readonly bool _distinct;
        private readonly List<SelectListExpression> _expressions;

        /// <summary>
        /// The expression list must hold at least one item, or an ArgumentException is thrown;
        /// callers going through CreateSelectClause get an error result first.
        /// </summary>
        internal SelectClause(CSharpFunctionalExtensions.Maybe<SelectTopClause> top, bool distinct, params SelectListExpression[] expressions)
        {
            if (!expressions.Any())
                throw new ArgumentException("A Select clause cannot have zero expressions.");

            _top = top;
            _distinct = distinct;
            // Null entries are replaced by the NULL literal, so rendering and Children never meet
            // a null element.
            _expressions = expressions.Select(e => e ?? Expression.Literal.Null.Value).ToList();
        }

        /// <summary>
        /// True only when a TOP clause was supplied, that is when _top is not None.
        /// </summary>
        internal bool HasTopClause { get { return _top != CSharpFunctionalExtensions.Maybe<SelectTopClause>.None; } }

        /// <summary>
        /// Gets the SQL for the current statement.
        /// </summary>
        public string SQL
        {
            get
            {
                // Output switches to one expression per line when there are more than three
                // expressions or any single one renders longer than 40 characters. For example,
                // four short columns give a multiline list, while three short columns stay on one
                // line.
                bool multiline = (_expressions.Count() > 3 || _expressions.Any(e => e.SQL.Length > 40));
                // A query expression used as a select-list item is a subquery, so it is wrapped in
                // parentheses; other expressions render as they are.
                var renderedExpressions =_expressions.Select(e => (e is QueryExpression) ? $"({((QueryExpression)e).SQL})" : e.SQL); 

                // In multiline mode each expression sits on its own CRLF-separated line; otherwise
                // the list follows SELECT on the same line.
                var separator = multiline ? "\r\n" : " ";
                var comma = multiline ? $",{separator}" : ", ";

                // The separator is placed in front as well, so in multiline mode the first
                // expression also starts on a new line after the SELECT keywords.
                var expressions = $"{separator}{String.Join(comma, renderedExpressions)}";
                // Choose keeps only the present parts, so DISTINCT and TOP drop out when absent,
                // and the words always come in the order SELECT, DISTINCT, TOP, expressions.
                var selectExpressions = new[]
                {
                    (CSharpFunctionalExtensions.Maybe<string>)"SELECT",
                    _distinct ? (CSharpFunctionalExtensions.Maybe<string>)"DISTINCT" : CSharpFunctionalExtensions.Maybe<string>.None,
                    _top.Map(t => t.SQL),
                    (CSharpFunctionalExtensions.Maybe<string>)expressions.IndentIfMultiLine()
                }.Choose();

                // The parts are joined by single spaces; in single-line mode this yields, for
                // example, "SELECT DISTINCT  a, b" because the expression text already begins with
                // a space.
                return String.Join(" ", selectExpressions) ?? String.Empty;
            }
        }

        /// <summary>
        /// Converts the SQL command component to a string.
        /// </summary>
        /// <returns>A string containing the SQL command.</returns>
        public string ToSQLOrError()
        {
            // Without a FROM clause there is no table to supply columns, so any identifier in the
            // list is reported as an error comment instead of SQL.
            if (_expressions.OfType<Expression.Identifier>().Any())
                return $"-- SQL Error: {SelectClause.StandaloneSelectClauseCannotReferenceColumns.Message}";

            // A standalone SELECT of literals or expressions is rendered as a complete statement
            // ending in a semicolon.
            return SQL + ";";
        }

        internal static Error SelectExpressionListCantBeEmpty { get { return new Error("Select expression list cannot be empty."); } }
        internal static Error SelectExpressionListMustMatchSize { get { return new Error("Select expression list must be the same size as the column list."); } }
        internal static Error StandaloneSelectClauseCannotReferenceColumns { get { return new Error("Standalone Select clause expression list cannot contain column names."); } }

        /// <summary>
        /// Gets the child statements of the current query expression.
        /// </summary>
        public IEnumerable<ISQLElement> Children
        {
            get
            {
                // The clause itself comes first, followed by each expression in select-list order.
                yield return this;

                foreach (var expression in _expressions)
                    yield return expression;
            }
        }
    }

    /// <summary>
    /// Represents the final state of a complete SELECT query statement with a specified <see cref="SELECT"/> clause.
    /// </summary>
    public class SelectClauseStandalone : SelectStatementCore
    {
        /// <summary>
        /// A statement made straight from a SELECT clause has no FROM, WHERE, GROUP BY or ORDER BY;
        /// every later clause is None.
        /// </summary>
        internal SelectClauseStandalone(IEnumerable<CommonTableExpression> commonTableExpressions, CSharpFunctionalExtensions.Maybe<SelectTopClause> top, bool distinct, params SelectListExpression[] expressions)
            : base(commonTableExpressions, new SelectClause(top, distinct, expressions), CSharpFunctionalExtensions.Maybe<ITableSource>.None, CSharpFunctionalExtensions.Maybe<WhereClause>.None, CSharpFunctionalExtensions.Maybe<GroupByClause>.None, CSharpFunctionalExtensions.Maybe<OrderByClause>.None) { }
        /// <summary>
        /// Used by the CTE methods to reuse an existing SelectClause rather than building a new one
        /// from raw expressions.
        /// </summary>
        SelectClauseStandalone(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause)
            : base(commonTableExpressions, selectClause, CSharpFunctionalExtensions.Maybe<ITableSource>.None, CSharpFunctionalExtensions.Maybe<WhereClause>.None, CSharpFunctionalExtensions.Maybe<GroupByClause>.None, CSharpFunctionalExtensions.Maybe<OrderByClause>.None) { }

        /// <summary>
        /// Returns a new statement instead of changing this one, so earlier stages of a chain stay
        /// unchanged and can be reused.
        /// </summary>
        internal override SelectStatementCore WithCTE(CommonTableExpression cte)
        {
            return new SelectClauseStandalone(
                commonTableExpressions: _ctes.With(cte),
                selectClause: _selectClause);
        }

        /// <summary>
        /// The new CTEs are appended after the existing ones, keeping their order; the select
        /// clause is shared, not copied.
        /// </summary>
        internal override SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes)
        {
            return new SelectClauseStandalone(
                commonTableExpressions: _ctes.Concat(ctes),
                selectClause: _selectClause);
        }

        /// <summary>
        /// Applies a <see cref="FROM"/> clause to the query, identifying the data source of the query.
        /// </summary>
        /// <param name="tableSource">A string containing the name of the database object.</param>
        /// <returns>A chainable <see cref="IResult{SelectStatement, Error}"/> instance.</returns>
        public IResult<SelectStatement, Error> From(string tableSource)
            => From((Expression.TableSourceIdentifier)tableSource);

        /// <summary>
        /// Applies a <see cref="FROM"/> clause to the query, identifying the data source of the query.
        /// </summary>
        /// <param name="tableSource">An object which yields a string containing the name of the database object.</param>
        /// <returns>A chainable <see cref="IResult{SelectStatement, Error}"/> instance.</returns>
        public IResult<SelectStatement, Error> From(ITableSource tableSource)
            => (CSharpFunctionalExtensions.Result<SelectStatement, Error>)new SelectStatement(_ctes, _selectClause, tableSource);
    }

    /// <summary>
    /// Provides extension methods for working with SELECT clause results.
    /// </summary>
    public static class SelectClauseStandaloneResultExtensions
    {
        /// <summary>
        /// Applies a <see cref="FROM"/> clause to the query, identifying the data source of the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectClauseStandalone, Error}"/> instance for the current <see cref="SELECT"/> clause.</param>
        /// <param name="tableSource">A string containing the name of the database object.</param>
        /// <returns>A chainable <see cref="IResult{SelectStatement, Error}"/> instance.</returns>
        public static IResult<SelectStatement, Error> From(this IResult<SelectClauseStandalone, Error> result, string tableSource)
            => result.Bind(r => r.From(tableSource));

        /// <summary>
        /// Applies a <see cref="FROM"/> clause to the query, identifying the data source of the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectClauseStandalone, Error}"/> instance for the current <see cref="SELECT"/> clause.</param>
        /// <param name="tableSource">An object which yields a string containing the name of the database object.</param>
        /// <returns>A chainable <see cref="IResult{SelectStatement, Error}"/> instance.</returns>
        public static IResult<SelectStatement, Error> From(this IResult<SelectClauseStandalone, Error> result, ITableSource tableSource)
           => result.Bind(r => r.From(tableSource));
    }

    /// <summary>
    /// Represents the final state of a complete SELECT query statement with a <see cref="WHERE"/> clause applied.
    /// </summary>
    public class SelectFiltered : SelectStatementCore
    {
        /// <summary>
        /// A WHERE clause is required at this stage, while the table source is optional; grouping
        /// and ordering are not set yet.
        /// </summary>
        internal SelectFiltered(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause, CSharpFunctionalExtensions.Maybe<ITableSource> tableSource, WhereClause whereClause)
            : base(commonTableExpressions, selectClause, tableSource, whereClause, CSharpFunctionalExtensions.Maybe<GroupByClause>.None, CSharpFunctionalExtensions.Maybe<OrderByClause>.None) { }

        internal override SelectStatementCore WithCTE(CommonTableExpression cte)
        {
            return new SelectFiltered(_ctes.With(cte), _selectClause, _tableSource, _whereClause.Value);
        }

        internal override SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes)
        {
            return new SelectFiltered(_ctes.Concat(ctes), _selectClause, _tableSource, _whereClause.Value);
        }
    }

    /// <summary>
    /// Provides extension methods for working with <see cref="WHERE"/> clauses.
    /// </summary>
    public static class SelectFilteredResultExtensions
    {
        /// <summary>
        /// Applies a <see cref="GROUP BY"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectFiltered, Error}"/> instance for the current <see cref="WHERE"/> clause.</param>
        /// <param name="expressions">A sequence of expressions or column identifiers to group by.</param>
        /// <returns>A chainable <see cref="IResult{SelectGrouped, Error}"/> instance.</returns>
        public static IResult<SelectGrouped, Error> GroupBy(this IResult<SelectFiltered, Error> result, params Expression.SQLExpression[] expressions)
            => result.Bind(r => r.GroupBy(expressions));

        /// <summary>
        /// Applies an <see cref="ORDER BY"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectFiltered, Error}"/> instance for the current <see cref="WHERE"/> clause.</param>
        /// <param name="expressions">A sequence of expressions or column identifiers to order by.</param>
        /// <returns>A chainable <see cref="IResult{SelectOrdered, Error}"/> instance.</returns>
        public static IResult<SelectOrdered, Error> OrderBy(this IResult<SelectFiltered, Error> result, params OrderByExpression[] expressions)
            => result.Bind(r => r.OrderBy(expressions));
    }

    /// <summary>
    /// Represents the final state of a complete SELECT query statement with a <see cref="GROUP BY"/> clause applied.
    /// </summary>
    public class SelectGrouped : SelectStatementCore
    {
        /// <summary>
        /// GROUP BY is required at this stage, and any WHERE clause carried over from earlier
        /// remains optional.
        /// </summary>
        internal SelectGrouped(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause, CSharpFunctionalExtensions.Maybe<ITableSource> tableSource, CSharpFunctionalExtensions.Maybe<WhereClause> whereClause, GroupByClause groupByClause)
            : base(commonTableExpressions, selectClause, tableSource, whereClause, groupByClause, CSharpFunctionalExtensions.Maybe<OrderByClause>.None) { }

        internal override SelectStatementCore WithCTE(CommonTableExpression cte)
        {
            return new SelectGrouped(_ctes.With(cte), _selectClause, _tableSource, _whereClause, _groupByClause.Value);
        }

        internal override SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes)
        {
            return new SelectGrouped(_ctes.Concat(ctes), _selectClause, _tableSource, _whereClause, _groupByClause.Value);
        }

        /// <summary>
        /// The HAVING condition is kept in the GROUP BY clause, which renders it after the grouping
        /// expressions.
        /// </summary>
        public IResult<SelectGroupFiltered, Error> Having(Expression.SQLExpression searchCondition)
        {
            return Result.Success<SelectGroupFiltered, Error>(new SelectGroupFiltered(_ctes, _selectClause, _tableSource,
                _whereClause, _groupByClause.Value.WithHaving(searchCondition)));
        }
    }

    /// <summary>
    /// Provides extension methods for working with <see cref="GROUP BY"/> clauses.
    /// </summary>
    public static class SelectGroupedResultExtensions
    {
        /// <summary>
        /// Applies a <see cref="HAVING"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectGrouped, Error}"/> instance for the current SELECT clause.</param>
        /// <param name="searchCondition">An expression which yields a Boolean value, applied to aggregated values.</param>
        /// <returns>A chainable <see cref="IResult{SelectGroupFiltered, Error}"/> instance.</returns>
        public static IResult<SelectGroupFiltered, Error> Having(this IResult<SelectGrouped, Error> result, Expression.SQLExpression searchCondition)
            => result.Bind(r => r.Having(searchCondition));

        /// <summary>
        /// Applies an <see cref="ORDER BY"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectGrouped, Error}"/> instance for the current <see cref="GROUP BY"/> clause.</param>
        /// <param name="expressions">A sequence of expressions or column identifiers to order by.</param>
        /// <returns>A chainable <see cref="IResult{SelectOrdered, Error}"/> instance.</returns>
        public static IResult<SelectOrdered, Error> OrderBy(this IResult<SelectGrouped, Error> result, params OrderByExpression[] expressions)
            => result.Bind(r => r.OrderBy(expressions));
    }


    /// <summary>
    /// Represents the final state of a complete SELECT query statement with a <see cref="HAVING"/> clause applied.
    /// </summary>
    public class SelectGroupFiltered : SelectStatementCore
    {
        /// <summary>
        /// The HAVING condition is not passed in here, so this constructor keeps only the clauses
        /// it receives, with no ORDER BY.
        /// </summary>
        internal SelectGroupFiltered(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause, CSharpFunctionalExtensions.Maybe<ITableSource> tableSource, CSharpFunctionalExtensions.Maybe<WhereClause> whereClause, GroupByClause groupByClause)
            : base(commonTableExpressions, selectClause, tableSource, whereClause, groupByClause, CSharpFunctionalExtensions.Maybe<OrderByClause>.None) { }

        internal override SelectStatementCore WithCTE(CommonTableExpression cte)
        {
            return new SelectGroupFiltered(_ctes.With(cte), _selectClause, _tableSource, _whereClause, _groupByClause.Value);
        }

        internal override SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes)
        {
            return new SelectGroupFiltered(_ctes.Concat(ctes), _selectClause, _tableSource, _whereClause, _groupByClause.Value);
        }
    }

    /// <summary>
    /// Provides extension methods for working with <see cref="HAVING"/> clauses.
    /// </summary>
    public static class SelectGroupFilterededResultExtensions
    {
        /// <summary>
        /// Applies an <see cref="ORDER BY"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectGroupFiltered, Error}"/> instance for the current <see cref="HAVING"/> clause.</param>
        /// <param name="expressions">A sequence of expressions or column identifiers to order by.</param>
        /// <returns>A chainable <see cref="IResult{SelectOrdered, Error}"/> instance.</returns>
        public static IResult<SelectOrdered, Error> OrderBy(this IResult<SelectGroupFiltered, Error> result, params OrderByExpression[] expressions)
            => result.Bind(r => r.OrderBy(expressions));
    }

    /// <summary>
    /// Represents an abstract query expression within a SELECT clause.
    /// </summary>
    public abstract class SelectListExpression : ISQLElement
    {
        #region Implicit conversions

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(bool value) =>
            new Expression.Literal.BooleanExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(sbyte value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(byte value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(short value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(ushort value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(int value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(uint value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(long value) =>
            new Expression.Literal.IntegerExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(decimal value) =>
            new Expression.Literal.DecimalExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(float value) =>
            new Expression.Literal.FloatingPointExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(double value) =>
            new Expression.Literal.FloatingPointExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(string value) =>
            (Expression.Identifier)value;

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(char value) =>
            new Expression.Literal.StringExpression(value.ToString());

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(DateTime value) =>
            new Expression.Literal.DateTimeExpression(value);

        /// <summary>
        /// Converts a CLR object into a
        /// substitution expression within a SELECT clause.
        /// </summary>
        /// <returns>A chainable <see cref="SelectListExpression"/> instance.</returns>
        public static implicit operator SelectListExpression(Guid value) =>
            new Expression.Literal.UniqueIdentifierExpression(value);

        #endregion

        /// <summary>
        /// Gets the SQL for the current statement.
        /// </summary>
        public abstract string SQL { get; }

        /// <summary>
        /// Gets the child statements of the current query expression.
        /// </summary>
        public abstract IEnumerable<ISQLElement> Children { get; }
    }

    /// <summary>
    /// Represents the final state of a complete SELECT query statement with an <see cref="ORDER BY"/> clause applied.
    /// </summary>
    public class SelectOrdered : SelectStatementCore
    {
        /// <summary>
        /// ORDER BY is the last stage, so all earlier clauses are passed through, with grouping
        /// still optional.
        /// </summary>
        internal SelectOrdered(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause, CSharpFunctionalExtensions.Maybe<ITableSource> tableSource, CSharpFunctionalExtensions.Maybe<WhereClause> whereClause, CSharpFunctionalExtensions.Maybe<GroupByClause> groupByClause, OrderByClause orderByClause)
            : base(commonTableExpressions, selectClause, tableSource, whereClause, groupByClause, orderByClause) { }

        internal override SelectStatementCore WithCTE(CommonTableExpression cte)
        {
            return new SelectOrdered(_ctes.With(cte), _selectClause, _tableSource, _whereClause, _groupByClause, _orderByClause.Value);
        }

        internal override SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes)
        {
            return new SelectOrdered(_ctes.Concat(ctes), _selectClause, _tableSource, _whereClause, _groupByClause, _orderByClause.Value);
        }
    }

    /// <summary>
    /// Represents the final state of a complete SELECT query statement with a <see cref="FROM"/> clause applied.
    /// </summary>
    public class SelectStatement : SelectStatementCore
    {
        /// <summary>
        /// A FROM clause is required here; WHERE, GROUP BY and ORDER BY start out empty and are
        /// added by the extension methods.
        /// </summary>
        internal SelectStatement(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause, ITableSource tableSource)
            : base(commonTableExpressions, selectClause, tableSource, CSharpFunctionalExtensions.Maybe<WhereClause>.None, CSharpFunctionalExtensions.Maybe<GroupByClause>.None, CSharpFunctionalExtensions.Maybe<OrderByClause>.None) { }

        internal override SelectStatementCore WithCTE(CommonTableExpression cte)
        {
            return new SelectStatement(_ctes.With(cte), _selectClause, _tableSource.Value);
        }

        internal override SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes)
        {
            return new SelectStatement(_ctes.Concat(ctes), _selectClause, _tableSource.Value);
        }
    }

    /// <summary>
    /// Provides extension methods for working with SELECT statements.
    /// </summary>
    public static class SelectStatementResultExtensions
    {
        /// <summary>
        /// Applies a <see cref="WHERE"/> clause to the query, filtering the rows that are retrieved.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectStatement, Error}"/> instance for the current FROM clause.</param>
        /// <param name="searchCondition">An expression which yields a Boolean value, used to filter rows.</param>
        /// <returns>A chainable <see cref="IResult{SelectFiltered, Error}"/> instance.</returns>
        public static IResult<SelectFiltered, Error> Where(this IResult<SelectStatement, Error> result, Predicate searchCondition)
            => result.Bind(r => r.Where(searchCondition));

        /// <summary>
        /// Applies a <see cref="WHERE"/> clause to the query, filtering the rows that are retrieved.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectStatement, Error}"/> instance for the current FROM clause.</param>
        /// <param name="searchCondition">A monad containing an expression which yields a Boolean value, used to filter rows.</param>
        /// <returns>A chainable <see cref="IResult{SelectFiltered, Error}"/> instance.</returns>
        public static IResult<SelectFiltered, Error> Where(this IResult<SelectStatement, Error> result, IResult<Predicate, Error> searchCondition)
            => result.Bind(r => r.Where(searchCondition));

        /// <summary>
        /// Applies a <see cref="GROUP BY"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectStatement, Error}"/> instance for the current SELECT clause.</param>
        /// <param name="expressions">A sequence of expressions or column identifiers to group by.</param>
        /// <returns>A chainable <see cref="IResult{SelectGrouped, Error}"/> instance.</returns>
        public static IResult<SelectGrouped, Error> GroupBy(this IResult<SelectStatement, Error> result, params Expression.SQLExpression[] expressions)
            => result.Bind(r => r.GroupBy(expressions));

        /// <summary>
        /// Applies an <see cref="ORDER BY"/> clause to the query.
        /// </summary>
        /// <param name="result">A <see cref="IResult{SelectStatement, Error}"/> instance for the current SELECT clause.</param>
        /// <param name="expressions">A sequence of expressions or column identifiers to order by.</param>
        /// <returns>A chainable <see cref="IResult{SelectOrdered, Error}"/> instance.</returns>
        public static IResult<SelectOrdered, Error> OrderBy(this IResult<SelectStatement, Error> result, params OrderByExpression[] expressions)
            => result.Bind(r => r.OrderBy(expressions));
    }
}
