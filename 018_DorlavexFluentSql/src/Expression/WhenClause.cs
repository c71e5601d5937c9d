/*
 * Represents one branch of a CASE expression, rendered as WHEN test THEN result. The test and the
 * result are its two children, in that order, and both are rendered as given, without parentheses.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql.Expression {
    public class WhenClause : ISQLElement {
        readonly SQLExpression _testExpression;
        readonly SQLExpression _resultExpression;

        internal WhenClause(SQLExpression testExpression, SQLExpression resultExpression) {
            _testExpression = testExpression;
            _resultExpression = resultExpression;
        }

        public string SQL => $"WHEN {_testExpression.SQL} THEN {_resultExpression.SQL}";

        public IEnumerable<ISQLElement> Children {
            get {
                yield return _testExpression;
                yield return _resultExpression;
            }
        }
    }
}
