/*
 * Represents the UPDATE target before any SET assignments exist. It starts with an empty
 * assignment list and no WHERE, and Set moves the chain on to UpdateStatement.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class UpdateClause : UpdateStatementCore
    {
        internal UpdateClause(
            IEnumerable<CommonTableExpression> ctes,
            Maybe<TopClause> top,
            ITableSource tableSource) : base(ctes, top, tableSource, new List<AssignmentExpression>(), Maybe<WhereClause>.None)
        {
        }

        internal UpdateClause(
            Table table)
            : this(new List<CommonTableExpression>(), Maybe<TopClause>.None, table)
        {
        }

        /// <summary>
        /// Calling Set with no arguments still succeeds; the empty list is only reported later by
        /// ToSQLOrError.
        /// </summary>
        public UpdateStatement Set(params AssignmentExpression[] assignmentExpressions)
        {
            // The CTE list is passed on, so the WITH clause stays ahead of the UPDATE.
            return new UpdateStatement(_ctes, _top, _tableSource, assignmentExpressions);
        }
    }

    public static class UpdateClauseResultExtensions
    {
        /// <summary>
        /// Applies Set to the successful UpdateClause through Map, so chains begun with
        /// UpdateTopClause.Table can continue without unwrapping the result.
        /// </summary>
        public static IResult<UpdateStatement, Error> Set(this IResult<UpdateClause, Error> result, params AssignmentExpression[] assignmentExpressions)
        {
            return result.Map(r => r.Set(assignmentExpressions));
        }
    }
}
