/*
 * Holds a TOP clause from Delete.Top until From supplies the table, then builds an unfiltered
 * DELETE with no CTEs, wrapped in a successful result so Where can be chained on it.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class DeleteTopClause
    {
        private readonly TopClause _topClause;

        internal DeleteTopClause(TopClause topClause)
        {
            _topClause = topClause;
        }

        public IResult<DeleteStatementCore, Error> From(Table table)
        {
            return (Result<DeleteStatementCore, Error>)new DeleteStatement(new List<CommonTableExpression>(), Maybe.From(_topClause), table);
        }

        public string SQL => _topClause.SQL;
    }
}
