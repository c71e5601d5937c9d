/*
 * Holds a CASE context and a pending WHEN test until Then supplies the result for that branch.
 */
namespace Dorlavex.FluentSql.Expression {
    public class WhenExpression<T> where T : CaseExpressionExtensible {
        readonly T _context;
        readonly SQLExpression _testExpression;

        internal WhenExpression(T context, SQLExpression testExpression) {
            _context = context;
            _testExpression = testExpression;
        }

        /// <summary>
        /// The result of WithWhen is cast back to T, so it must be an instance of T or the cast
        /// throws InvalidCastException.
        /// </summary>
        public T Then(SQLExpression resultExpression) =>
            (T)_context.WithWhen(new WhenClause(_testExpression, resultExpression));
    }
}
