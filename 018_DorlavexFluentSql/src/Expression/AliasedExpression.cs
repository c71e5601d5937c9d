/*
 * Pairs an expression with an alias for use in a select list. The SQL puts the alias after AS, and
 * tree traversal reaches both parts.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression
{
    public class AliasedExpression : SelectListExpression
    {
        private readonly SQLExpression _baseExpression;
        private readonly Identifier _alias;

        internal AliasedExpression(SQLExpression baseExpression, Identifier alias)
        {
            _baseExpression = baseExpression;
            _alias = alias;
        }

        /// <summary>
        /// Example: base [Total] with alias [Sum] renders "[Total] AS [Sum]", because Identifier
        /// bracket-quotes the alias.
        /// </summary>
        public override string SQL => _baseExpression.SQL + " AS " + _alias.SQL;

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _baseExpression;
                yield return _alias;
            }
        }
    }
}
