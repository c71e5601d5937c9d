/*
 * Renders CAST(expression AS type) from the expression and data type held by ConversionFunction,
 * e.g. CAST(<expr> AS VARCHAR(10)).
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class CastFunction : ConversionFunction
    {
        internal CastFunction(SQLExpression expression, IDataType dataType) : base(expression, dataType) {}

        public override string SQL => "CAST(" + _expression.SQL + " AS " + _dataType.SQL + ")";
    }
}
