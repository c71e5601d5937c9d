/*
 * Checks that SetParenthesisInExpression rewrites a column's Expression with brackets by
 * precedence and associativity, leaving expressions it cannot parse as they were. It also checks
 * that a formula which fails on one guard instance does not affect the next formula handled by the
 * same instance.
 */
using Dorlavex.Query.QueryProcessing.Expressions;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.Query
{
    public class ColumnExpressionPrecedenceTests
    {
        /// <summary>
        /// "a-b-c" groups to the left; "a+*b" and "^a+b" come back unchanged; a unary minus stays
        /// attached to its operand.
        /// </summary>
        [Theory]
        [InlineData("a+b*c", "(a+(b*c))")]
        [InlineData("a-b-c", "((a-b)-c)")]
        [InlineData("(a+b)/2", "((a+b)/2)")]
        [InlineData("a*-2", "(a*-2)")]
        [InlineData("a+*b", "a+*b")]
        [InlineData("^a+b", "^a+b")]
        [InlineData("(a^b)*c", "((a^b)*c)")]
        public void FormulaGetsExplicitBrackets(string expression, string expected)
        {
            var column = new QueryXml.Column { Expression = expression };

            new ColumnExpressionPrecedenceGuard().SetParenthesisInExpression(column);

            Assert.Equal(expected, column.Expression);
        }

        [Fact]
        public void FailedFormulaDoesNotChangeTheNextOne()
        {
            // One guard is reused for both columns, so any state left from the failed "a*-" would
            // show in the second result.
            var guard = new ColumnExpressionPrecedenceGuard();
            var failed = new QueryXml.Column { Expression = "a*-" };
            var next = new QueryXml.Column { Expression = "b+c" };

            guard.SetParenthesisInExpression(failed);
            guard.SetParenthesisInExpression(next);

            Assert.Equal("(b+c)", next.Expression);
        }
    }
}
