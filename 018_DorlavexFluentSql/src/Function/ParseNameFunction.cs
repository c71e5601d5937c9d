/*
 * Renders PARSENAME with the wrapped expression and an integer piece number, overriding the base
 * SQL to add a second argument.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class ParseNameFunction : MetadataFunction
    {
        /// <summary>
        /// A plain int, not an ISQLElement, so the inherited Children still lists only the
        /// expression.
        /// </summary>
        private readonly int _objectPiece;

        internal ParseNameFunction(SQLExpression expression, int objectPiece) : base(expression)
        {
            _objectPiece = objectPiece;
        }

        public override string SQL => string.Format("{0}({1}, {2})", FunctionName, _expression.SQL, _objectPiece);
        protected override string FunctionName => "PARSENAME";
    }
}
