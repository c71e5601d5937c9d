/*
 * Wraps one predicate as a WHERE clause. It renders "WHERE " followed by the predicate's SQL, and
 * the predicate is its only child.
 */
using System;
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Query
{
    public class WhereClause : ISQLElement
    {
        private readonly Predicate _searchCondition;

        internal WhereClause(Predicate searchCondition)
        {
            // A null predicate is rejected here, so SQL and Children can use the field without a
            // check.
            if (searchCondition == null) throw new ArgumentNullException(nameof(searchCondition), "Search condition cannot be null.");
            _searchCondition = searchCondition;
        }

        public string SQL => "WHERE " + _searchCondition.SQL;
        public IEnumerable<ISQLElement> Children
        {
            get { yield return _searchCondition; }
        }
    }
}
