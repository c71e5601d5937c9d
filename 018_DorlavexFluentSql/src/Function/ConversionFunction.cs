/*
 * Holds the source expression and target data type shared by the cast, convert and parse
 * renderers. Each subclass builds its own SQL text, while Children always yields the expression
 * first and the data type second.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public abstract class ConversionFunction : SQLExpression
    {
        protected readonly SQLExpression _expression;
        protected readonly IDataType _dataType;

        public abstract override string SQL { get; }

        protected ConversionFunction(SQLExpression expression, IDataType dataType)
        {
            _expression = expression;
            _dataType = dataType;
        }

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _expression;
                yield return _dataType;
            }
        }
    }
}
