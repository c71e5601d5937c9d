/*
 * Holds the parts of a DELETE, renders them as text and lets Where turn any DELETE into a filtered
 * one. SQL joins the optional WITH list, the DELETE line and the optional WHERE, skipping absent
 * parts. ToSQLOrError adds the terminating semicolon, and the extension on results turns a failure
 * into an SQL comment instead.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataManipulation
{
    public abstract class DeleteStatementCore : ISQLElement
    {
        protected readonly List<CommonTableExpression> _ctes;
        protected readonly Maybe<TopClause> _top;
        protected readonly ITableSource _tableSource;
        protected readonly Maybe<WhereClause> _whereClause;

        internal DeleteStatementCore(IEnumerable<CommonTableExpression> ctes, Maybe<TopClause> top, ITableSource tableSource, Maybe<WhereClause> whereClause)
        {
            // ToList builds a new list, so later changes to the caller's sequence don't reach this
            // statement.
            _ctes = ctes.ToList();
            _top = top;
            _tableSource = tableSource;
            _whereClause = whereClause;
        }

        public IResult<DeleteFiltered, Error> Where(Predicate searchCondition)
        {
            // Builds a new statement with the same CTEs, TOP and target; an earlier WHERE is
            // replaced, not combined, and the result is always a success.
            return (Result<DeleteFiltered, Error>)new DeleteFiltered(_ctes, _top, _tableSource, new WhereClause(searchCondition));
        }

        public IResult<DeleteFiltered, Error> Where(IResult<Predicate, Error> searchCondition)
        {
            // Bind passes a failed condition's error through unchanged and calls Where only on
            // success.
            return searchCondition.Bind(sc => Where(sc));
        }

        public string SQL
        {
            get
            {
                Maybe<string> cteSQL = Maybe<string>.None;

                if (_ctes.Count > 0)
                {
                    // One WITH keyword, then the CTEs in order, separated by a comma and a line
                    // break.
                    cteSQL = "WITH " + string.Join(",\r\n", _ctes.Select(cte => cte.SQL));
                }

                // Choose drops absent values, so without TOP this yields DELETE FROM followed by
                // the table text, and with TOP the top SQL sits between DELETE and FROM.
                var ieDeleteAndFrom = string.Join(" ", new List<Maybe<string>>
                {
                    "DELETE",
                    _top.Map(t => t.SQL),
                    "FROM",
                    _tableSource.TableSourceSQL
                }.Choose());

                // Parts are separated by a space and CRLF; with no CTEs and no WHERE the result is
                // just the DELETE line, still without a semicolon.
                var parts = string.Join(" \r\n", new List<Maybe<string>>()
                {
                    cteSQL,
                    ieDeleteAndFrom,
                    _whereClause.Map(w => w.SQL),
                }.Choose());

                return parts;
            }
        }

        public string ToSQLOrError()
        {
            return SQL + ";";
        }

        public override string ToString()
        {
            return ToSQLOrError();
        }

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                // Yields the CTEs in order, then the table source.
                foreach(var cte in _ctes)
                {
                    yield return cte;
                }

                yield return _tableSource;
            }
        }
    }

    public static class DeleteStatementResultExtensions
    {
        public static string ToSQLOrError<T>(this IResult<T, Error> result) where T : DeleteStatementCore
        {
            // A failure renders as an SQL line comment carrying the error message, so the caller
            // still gets printable text.
            if (result.IsFailure)
                return "-- SQL Error: " + result.Error.Message;

            return result.Value.ToSQLOrError();
        }
    }
}
