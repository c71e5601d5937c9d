/*
 * Base class for SELECT statement stages. It holds the CTEs, the select clause, and an optional
 * FROM source, WHERE, GROUP BY and ORDER BY, all in readonly fields. Where, GroupBy and OrderBy
 * never change the current object; each builds a new stage from some of these fields plus the new
 * clause and returns it as a success result. SQL renders the clauses that are present in one fixed
 * order: WITH, select list, FROM, WHERE, GROUP BY, ORDER BY.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Query
{
    public abstract class SelectStatementCore : QueryExpression
    {
        protected readonly List<CommonTableExpression> _ctes;
        protected readonly SelectClause _selectClause;
        protected readonly Maybe<ITableSource> _tableSource;
        protected readonly Maybe<WhereClause> _whereClause;
        protected readonly Maybe<GroupByClause> _groupByClause;
        protected readonly Maybe<OrderByClause> _orderByClause;

        internal abstract SelectStatementCore WithCTE(CommonTableExpression cte);

        internal abstract SelectStatementCore WithCTEs(IEnumerable<CommonTableExpression> ctes);

        protected SelectStatementCore(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause,
            Maybe<ITableSource> tableSource, Maybe<WhereClause> whereClause, Maybe<GroupByClause> groupByClause,
            Maybe<OrderByClause> orderByClause)
        {
            // ToList copies the CTEs, so later changes to the caller's sequence do not change this
            // statement.
            _ctes = commonTableExpressions.ToList();
            _selectClause = selectClause;
            _tableSource = tableSource;
            _whereClause = whereClause;
            _groupByClause = groupByClause;
            _orderByClause = orderByClause;
        }

        /// <summary>
        /// Overload for a source that is always given; it wraps the source with Maybe.From and
        /// forwards to the main constructor.
        /// </summary>
        protected SelectStatementCore(IEnumerable<CommonTableExpression> commonTableExpressions, SelectClause selectClause,
            ITableSource tableSource, Maybe<WhereClause> whereClause, Maybe<GroupByClause> groupByClause,
            Maybe<OrderByClause> orderByClause) : this(commonTableExpressions, selectClause, Maybe.From(tableSource),
            whereClause, groupByClause, orderByClause)
        {

        }

        /// <summary>
        /// The new SelectFiltered receives only the CTEs, select clause and source, so any grouping
        /// or ordering on the current stage is not carried into it.
        /// </summary>
        public IResult<SelectFiltered, Error> Where(Predicate searchCondition)
        {
            return Result.Success<SelectFiltered, Error>(new SelectFiltered(_ctes, _selectClause, _tableSource,
                new WhereClause(searchCondition)));
        }

        /// <summary>
        /// When the predicate result is a failure, Bind returns its error without building a WHERE
        /// clause.
        /// </summary>
        public IResult<SelectFiltered, Error> Where(IResult<Predicate, Error> searchCondition)
        {
            return searchCondition.Bind(sc => Where(sc));
        }

        /// <summary>
        /// The current WHERE clause is kept, but any existing ORDER BY is not passed to
        /// SelectGrouped.
        /// </summary>
        public IResult<SelectGrouped, Error> GroupBy(params SQLExpression[] expressions)
        {
            return Result.Success<SelectGrouped, Error>(new SelectGrouped(_ctes, _selectClause, _tableSource, _whereClause,
                new GroupByClause(expressions)));
        }

        /// <summary>
        /// Keeps WHERE and GROUP BY and adds ORDER BY, which completes every clause this class
        /// renders.
        /// </summary>
        public IResult<SelectOrdered, Error> OrderBy(params OrderByExpression[] expressions)
        {
            return Result.Success<SelectOrdered, Error>(new SelectOrdered(_ctes, _selectClause, _tableSource, _whereClause,
                _groupByClause, new OrderByClause(expressions)));
        }

        public override string SubQueryPrefix => string.Empty;
        public override string SubQuerySuffix => string.Empty;

        public override string SQL
        {
            get
            {
                // With no CTEs this gives None, so no WITH line is written. Two CTEs whose SQL is
                // "a" and "b" give "WITH a,\r\nb".
                var ctes = _ctes.Count == 0 ? Maybe<string>.None : "WITH " + string.Join(",\r\n", _ctes.Select(cte => cte.SQL));
                // Choose drops the None entries and keeps the others in list order; the select
                // clause's string is always present.
                var clauses = CSharpFunctionalExtensions.MaybeExtensions.Choose(new List<Maybe<string>>()
                {
                    ctes,
                    _selectClause.SQL,
                    _tableSource.Map(t => "FROM " + t.TableSourceSQL),
                    _whereClause.Map(w => w.SQL),
                    _groupByClause.Map(g => g.SQL),
                    _orderByClause.Map(o => o.SQL)
                });

                // The parts are joined with a space and CRLF, so each clause starts on its own
                // line.
                return string.Join(" \r\n", clauses) ?? "";
            }
        }

        public override string ToString()
        {
            return ToSQLOrError();
        }

        public override IEnumerable<ISQLElement> Children
        {
            // Children come in the same order as the rendered clauses, and absent optional clauses
            // are skipped.
            get {
                foreach (var x in _ctes) yield return x;
                yield return _selectClause;
                if (_tableSource.HasValue) yield return _tableSource.Value;
                if (_whereClause.HasValue) yield return _whereClause.Value;
                if (_groupByClause.HasValue) yield return _groupByClause.Value;
                if (_orderByClause.HasValue) yield return _orderByClause.Value;
            }
        }
    }
}
