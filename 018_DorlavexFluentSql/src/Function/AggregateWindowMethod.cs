/*
 * Lets an aggregate function act as a window method. It renders exactly the function's SQL and
 * reports that function as its only child.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Function
{
    internal class AggregateWindowMethod : WindowMethod
    {
        private readonly AggregateFunction _function;

        internal AggregateWindowMethod(AggregateFunction function)
        {
            _function = function;
        }

        public override string SQL => _function.SQL;

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _function;
            }
        }
    }
}
