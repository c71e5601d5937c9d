/*
 * Holds the state shared by every UPDATE stage and turns it into SQL text. Each stage is
 * immutable: the constructor copies the CTE and assignment lists, and Where builds a new
 * UpdateFiltered from the same parts plus a predicate. SQL assembles the WITH, UPDATE, SET and
 * WHERE lines and skips the absent parts. ToSQLOrError adds the terminating semicolon, or reports
 * an empty SET list as a SQL comment.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataManipulation
{
    public abstract class UpdateStatementCore : ISQLElement
    {
        protected readonly List<CommonTableExpression> _ctes;
        protected readonly Maybe<TopClause> _top;
        protected readonly ITableSource _tableSource;
        protected readonly List<AssignmentExpression> _assignmentExpressions;
        protected readonly Maybe<WhereClause> _whereClause;

        protected UpdateStatementCore(
            IEnumerable<CommonTableExpression> ctes,
            Maybe<TopClause> top,
            ITableSource tableSource,
            IEnumerable<AssignmentExpression> assignmentExpressions,
            Maybe<WhereClause> whereClause)
        {
            _ctes = ctes.ToList();
            _top = top;
            _tableSource = tableSource;
            _assignmentExpressions = assignmentExpressions.ToList();
            _whereClause = whereClause;
        }
        public IResult<UpdateFiltered, Error> Where(
            Predicate searchCondition)
        {
            // Always succeeds. On an UpdateFiltered it builds a new stage whose WHERE replaces the
            // old one rather than combining with it.
            return Result.Success<UpdateFiltered, Error>(new UpdateFiltered(_ctes, _top, _tableSource, _assignmentExpressions, new WhereClause(searchCondition)));
        }

        public IResult<UpdateFiltered, Error> Where(
            IResult<Predicate, Error> searchCondition)
        {
            // Bind passes a failed predicate result through, so its error reaches the caller
            // instead of a WHERE clause.
            return searchCondition.Bind(sc => Where(sc));
        }
        public string SQL
        {
            get
            {
                Maybe<string> withClause = _ctes.Count == 0
                    ? Maybe<string>.None
                    : $"WITH {string.Join(",\r\n", _ctes.Select(cte => cte.SQL))}";

                // Choose keeps only the present values, so with no TOP the line is just UPDATE
                // followed by the table source SQL.
                IEnumerable<string> updateLine = new List<Maybe<string>>()
                {
                    "UPDATE",
                    _top.Map(t => t.SQL),
                    _tableSource.TableSourceSQL
                }.Choose();

                string updateClause = string.Join(" ", updateLine);

                // Example with no CTEs, no WHERE, a target rendering as T and one assignment A =
                // 1. The lines are UPDATE T, then SET followed by a newline and a tab, then A = 1,
                // and they are joined with " \r\n".
                IEnumerable<string> lines = new List<Maybe<string>>()
                {
                    withClause,
                    updateClause,
                    "SET \r\n\t" + string.Join("\r\n\t", _assignmentExpressions.Select(ae => ae.SQL)),
                    _whereClause.Map(w => w.SQL)
                }.Choose();

                return string.Join(" \r\n", lines) ?? "";
            }
        }

        public string ToSQLOrError()
        {
            // With no assignments the SET line would have nothing after it, so an error comment is
            // returned instead of SQL.
            if (_assignmentExpressions.Count == 0)
            {
                return "-- SQL Error: " + SetExpressionListCantBeEmpty.Message;
            }
            return SQL + ";";
        }

        internal static Error SetExpressionListCantBeEmpty => new Error("Set expression list cannot be empty.");

        public override string ToString()
        {
            return ToSQLOrError();
        }

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                foreach (CommonTableExpression cte in _ctes)
                {
                    yield return cte;
                }
                if (_top.HasValue) yield return _top.Value;
                yield return _tableSource;
                foreach (var ae in _assignmentExpressions)
                {
                    yield return ae;
                }
                if (_whereClause.HasValue)
                    yield return _whereClause.Value;
            }
        }
    }

    public static class UpdateStatementCoreResultExtensions
    {
        /// <summary>
        /// A failed chain renders as the same kind of SQL comment, so callers get a string either
        /// way.
        /// </summary>
        public static string ToSQLOrError<T>(this IResult<T, Error> result) where T : UpdateStatementCore
        {
            return result.IsSuccess ? result.Value.ToSQLOrError() : $"-- SQL Error: {result.Error.Message}";
        }
    }
}
