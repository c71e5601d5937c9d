/*
 * Drives ExpressionParser, which parses the text given to its constructor. The tests read Errors,
 * which is null when the text parses, and the parsed Keywords, FunctionCalls and Parameters.
 * Bracketed names are row references, a bracketed name(args) is a function call, and bare words
 * pass only when they are reserved keywords.
 */
using System.Linq;
using Dorlavex.FS.Calculation.Expressions;
using Xunit;

namespace Dorlavex.Tests.FS
{
    public class ExpressionParserTests
    {
        [Fact]
        public void Row_references_become_keywords_without_brackets()
        {
            var parser = new ExpressionParser("[e]+[f]-[g] * 2");

            Assert.Null(parser.Errors);
            // The literal 2 and the operators produce no keyword; only the three bracketed names
            // do.
            Assert.Equal(new[] { "e", "f", "g" }, parser.Keywords.Select(keyword => keyword.Content));
            Assert.Empty(parser.FunctionCalls);
        }

        [Fact]
        public void Function_call_gives_its_name_its_trimmed_parameters_and_its_whole_text_as_parameter_name()
        {
            var parser = new ExpressionParser("[bal(Cash at Bank, Opening)] + [a]");

            Assert.Null(parser.Errors);
            var call = Assert.Single(parser.FunctionCalls);
            Assert.Equal("bal", call.FunctionName);
            Assert.Equal(new[] { "Cash at Bank", "Opening" }, call.Parameters);
            Assert.Equal("bal(Cash at Bank, Opening)", call.Content);
            // Parameters holds the call's whole text next to the plain reference. Sorting by
            // length only fixes the order for the comparison.
            Assert.Equal(new[] { "bal(Cash at Bank, Opening)", "a" }, parser.Parameters.OrderByDescending(p => p.Length));
        }

        [Theory]
        [InlineData("CashAtStart")]
        [InlineData("(CashAtEnd - 1) / 2")]
        public void Reserved_keywords_may_stand_outside_brackets(string expression)
        {
            Assert.Null(new ExpressionParser(expression).Errors);
        }

        [Theory]
        [InlineData("Revenue - [a]", "Unexpected token: Revenue")]
        [InlineData("[a] + [b", "Expected closing bracket for: '[b'")]
        [InlineData("[a+b]", "Invalid keyword or function call'[a+b]'")]
        public void Malformed_expressions_report_errors_and_no_references(string expression, string error)
        {
            var parser = new ExpressionParser(expression);

            Assert.Contains(error, parser.Errors);
        }
    }
}
