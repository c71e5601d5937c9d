/*
 * Renders TRY_CAST(expression AS type) from the expression and data type held by
 * ConversionFunction, e.g. TRY_CAST(<expr> AS INT).
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class TryCastFunction : ConversionFunction
    {
        internal TryCastFunction(SQLExpression expression, IDataType dataType) : base(expression, dataType) {}

        public override string SQL => "TRY_CAST(" + _expression.SQL + " AS " + _dataType.SQL + ")";
    }
}
