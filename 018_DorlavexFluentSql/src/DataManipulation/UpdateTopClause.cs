/*
 * Holds the TOP clause chosen by Update.Top until the target table is given. Table then builds an
 * UpdateClause with no CTEs and this TOP, wrapped in a success result so that the result-based Set
 * extension can follow.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class UpdateTopClause : ISQLElement
    {
        private readonly TopClause _topClause;

        internal UpdateTopClause(TopClause topClause)
        {
            _topClause = topClause;
        }

        public IResult<UpdateClause, Error> Table(Table table)
        {
            return Result.Success<UpdateClause, Error>(new UpdateClause(new List<CommonTableExpression>(), Maybe.From(_topClause), table));
        }

        public string SQL => _topClause.SQL;

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _topClause;
            }
        }
    }
}
