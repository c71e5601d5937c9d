using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    /// <summary>
    /// UPDATE with SET assignments but no WHERE clause; its CTE list is always empty.
    /// </summary>
    public class UpdateStatement : UpdateStatementCore
    {
        internal UpdateStatement(
            Maybe<TopClause> top,
            ITableSource tableSource,
            IEnumerable<AssignmentExpression> assignmentExpressions
        )
            : base(new List<CommonTableExpression>(), top, tableSource, assignmentExpressions, Maybe<WhereClause>.None)
        {
        }
    }
}
