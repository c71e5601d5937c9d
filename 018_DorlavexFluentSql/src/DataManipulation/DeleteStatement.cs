/*
 * Unfiltered DELETE: the table-only constructor starts with no CTEs and no TOP, and both
 * constructors pass no WHERE, so the rendered SQL ends after the FROM target.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class DeleteStatement : DeleteStatementCore
    {
        internal DeleteStatement(Table table) : this(new List<CommonTableExpression>(), Maybe<TopClause>.None, table)
        {
        }

        internal DeleteStatement(IEnumerable<CommonTableExpression> ctes, Maybe<TopClause> top, ITableSource tableSource) : base(ctes, top, tableSource, Maybe<WhereClause>.None)
        {
        }
    }
}
