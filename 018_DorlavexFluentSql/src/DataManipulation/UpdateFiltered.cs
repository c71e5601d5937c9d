/*
 * Final stage of the UPDATE chain, carrying the CTEs, optional TOP, target, SET assignments and
 * WHERE clause. It adds no behaviour beyond UpdateStatementCore, whose Where can replace the
 * clause.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class UpdateFiltered : UpdateStatementCore
    {
        internal UpdateFiltered(
            List<CommonTableExpression> ctes,
            Maybe<TopClause> top,
            ITableSource tableSource,
            IEnumerable<AssignmentExpression> assignmentExpressions,
            WhereClause whereClause)
            : base(ctes, top, tableSource, assignmentExpressions, whereClause)
        {
        }
    }
}
