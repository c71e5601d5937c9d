/*
 * Pairs a TOP clause with an optional WITH TIES and starts a select list from it. All and Distinct
 * pass this clause and a distinct flag to Select.CreateSelectClause. WithTies returns a new
 * instance, so the original clause stays unchanged.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Units;

namespace Dorlavex.FluentSql.Query
{
    public class SelectTopClause : ISQLElement
    {
        private readonly TopClause _topClause;
        private readonly bool _withTies;

        private SelectTopClause(TopClause topClause, bool withTies)
        {
            _topClause = topClause;
            _withTies = withTies;
        }

        internal SelectTopClause(TopClause topClause) : this(topClause, false)
        {

        }

        public SelectTopClause WithTies()
        {
            return new SelectTopClause(_topClause, true);
        }

        public IResult<SelectClauseStandalone, Error> All(params SelectListExpression[] expressions)
        {
            return Select.CreateSelectClause(this, false, expressions);
        }

        public IResult<SelectClauseStandalone, Error> Distinct(params SelectListExpression[] expressions)
        {
            return Select.CreateSelectClause(this, true, expressions);
        }

        /// <summary>
        /// The leading space lets the text follow the TOP text directly, as in "TOP (10) WITH
        /// TIES".
        /// </summary>
        private string WithTiesSQL => _withTies ? " WITH TIES" : "";

        public string SQL => _topClause.SQL + WithTiesSQL;
        /// <summary>
        /// Only the TopClause is a child; WITH TIES exists only as text in SQL.
        /// </summary>
        public IEnumerable<ISQLElement> Children { get { yield return _topClause; } }
    }
}
