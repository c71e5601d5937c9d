/*
 * Stage reached after Set. It fixes the assignments and can render on its own, or call the
 * inherited Where to become UpdateFiltered.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    /// <summary>
    /// UPDATE with SET assignments but no WHERE clause.
    /// </summary>
    public class UpdateStatement : UpdateStatementCore
    {
        internal UpdateStatement(
            IEnumerable<CommonTableExpression> ctes,
            Maybe<TopClause> top,
            ITableSource tableSource,
            IEnumerable<AssignmentExpression> assignmentExpressions
        )
            : base(ctes, top, tableSource, assignmentExpressions, Maybe<WhereClause>.None)
        {
        }
    }
}
