/*
 * The filtered form of a DELETE, built by Where; it holds the same parts as its base, with the
 * WHERE clause present, and adds no behaviour.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class DeleteFiltered : DeleteStatementCore
    {
        internal DeleteFiltered(List<CommonTableExpression> ctes, Maybe<TopClause> top, ITableSource tableSource, WhereClause whereClause) : base(ctes, top, tableSource, whereClause)
        {
        }
    }
}
