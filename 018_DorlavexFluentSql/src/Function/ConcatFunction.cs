/*
 * Builds the SQL text for a CONCAT call from one or more argument expressions. It joins each
 * argument's own SQL with commas inside CONCAT(...) and exposes the same arguments, in order, as
 * its child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
    public class ConcatFunction : ScalarFunction
    {
        private readonly Expression.SQLExpression[] _expressions;

        internal ConcatFunction(params Expression.SQLExpression[] expressions)
        {
            // An empty argument list throws here, so the SQL getter never produces CONCAT().
            if(!expressions.Any())
            {
                throw new ArgumentException("CONCAT expression list cannot be empty.");
            }

            // ToArray makes a new array, so later changes to the caller's params array do not
            // alter the rendered SQL.
            _expressions = expressions.ToArray();
        }

        public override string SQL
        {
            get
            {
                var expressionsString = string.Join(", ", _expressions.Select(x => x.SQL));
                return $"CONCAT({expressionsString})";
            }
        }

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                foreach (var child in _expressions)
                {
                    yield return child;
                }
            }
        }
    }
}
