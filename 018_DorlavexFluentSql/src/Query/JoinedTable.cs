/*
 * Represents a join completed with its ON condition, usable wherever a table source is expected.
 * SQL puts the condition on its own line, indented two tabs (one more than the join operator). For
 * example: "a", then a tab and "INNER JOIN b", then two tabs and "ON x".
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Query
{
    public class JoinedTable : ITableSource
    {
        readonly JoinExpression _joinExpression;
        readonly Predicate _searchCondition;

        internal JoinedTable(JoinExpression joinExpression, Predicate searchCondition)
        {
            _joinExpression = joinExpression;
            _searchCondition = searchCondition;
        }

        public string SQL => $"{_joinExpression.SQL}\r\n\t\tON {_searchCondition.SQL}";
        /// <summary>
        /// No brackets or alias are added, so a nested join renders as one flat run of join lines.
        /// </summary>
        public string TableSourceSQL => SQL;
        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _joinExpression;
                yield return _searchCondition;
            }
        }
    }
}
