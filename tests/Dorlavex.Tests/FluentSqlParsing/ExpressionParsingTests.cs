/*
 * Tests FluentSql expressions end to end: TSql.ParseExpression turns text into a tree, and
 * SQLExpressionVisitor maps it into SQLExpression elements whose SQL renders normalised T-SQL. The
 * cases show the normalisation: function and type names upper-cased, string literals given the N
 * prefix, date part abbreviations written in full. Constructs with no FluentSql class must fail.
 * An Analyser subclass checks that walking a mapped expression reaches nested elements and copes
 * with omitted optional arguments.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql;
using Dorlavex.FluentSql.Analysis;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;
using Xunit;

namespace Dorlavex.Tests.FluentSqlParsing
{
    public class ExpressionParsingTests
    {
        // As 041's TransformedColumnMap joins the two: parse, then map, exceptions becoming failures.
        static Result<SQLExpression> Parse(string text) =>
            TSql.ParseExpression(text)
                .Bind(tree => Result.Try(() => new SQLExpressionVisitor().Visit(tree), ex => ex.Message));

        /// <summary>
        /// Worked cases: 'O''Brien' keeps its doubled quote inside N'…', dd becomes day, and
        /// nvarchar(max) becomes NVARCHAR(MAX).
        /// </summary>
        [Theory]
        [InlineData("[Amount] * 1.2", "[Amount] * 1.2")]
        [InlineData("([Amount] - [Discount]) * -2", "([Amount] - [Discount]) * -2")]
        [InlineData("left([Code], 3)", "LEFT([Code], 3)")]
        [InlineData("CASE WHEN [Qty] > 0 AND [Name] IS NOT NULL THEN 'Y' ELSE 'N' END", "CASE WHEN [Qty] > 0 AND [Name] IS NOT NULL THEN N'Y' ELSE N'N' END")]
        [InlineData("CASE [Type] WHEN 1 THEN 'One' END", "CASE [Type] WHEN 1 THEN N'One' END")]
        [InlineData("CASE WHEN [Qty] BETWEEN 1 AND 5 OR [Code] NOT IN ('A', 'B') THEN 1 END", "CASE WHEN [Qty] BETWEEN 1 AND 5 OR [Code] NOT IN (N'A', N'B') THEN 1 END")]
        [InlineData("ISNULL([Name], 'O''Brien')", "ISNULL([Name], N'O''Brien')")]
        [InlineData("ISNULL([City], N'Zürich')", "ISNULL([City], N'Zürich')")]
        [InlineData("COALESCE([A], NULLIF([B], 0), NULL)", "COALESCE([A], NULLIF([B], 0), NULL)")]
        [InlineData("DATEADD(dd, 1, [Date])", "DATEADD(day, 1, [Date])")]
        [InlineData("DATEDIFF(month, [From], [To])", "DATEDIFF(month, [From], [To])")]
        [InlineData("CAST([X] AS int)", "CAST([X] AS INT)")]
        [InlineData("CONVERT(decimal(18, 2), [X])", "CONVERT(DECIMAL(18, 2), [X])")]
        [InlineData("TRY_CAST([X] AS nvarchar(max))", "TRY_CAST([X] AS NVARCHAR(MAX))")]
        [InlineData("CONVERT(varchar(10), [Date], 103)", "CONVERT(VARCHAR(10), [Date], 103)")]
        public void Expressions_parse_and_render_as_TSql(string text, string expected)
        {
            var result = Parse(text);

            // The failure text is the assert message, so a failing case shows the parser's or the
            // visitor's reason.
            Assert.True(result.IsSuccess, result.IsFailure ? result.Error : null);
            Assert.Equal(expected, result.Value.SQL);
        }

        [Fact]
        public void A_syntax_error_fails_with_the_parsers_message()
        {
            // The trailing operator leaves the expression unfinished; the parser's end-of-file
            // message must reach Error unchanged.
            var result = Parse("[Amount] * ");

            Assert.True(result.IsFailure);
            Assert.Contains("Unexpected end of file", result.Error);
        }

        [Theory]
        [InlineData("[t].[Amount]")]
        [InlineData("@@ROWCOUNT")]
        [InlineData("SUM([Amount])")]
        [InlineData("DATEADD(fortnight, 1, [Date])")]
        public void Constructs_without_a_FluentSql_class_fail(string text)
        {
            Assert.True(Parse(text).IsFailure);
        }

        [Fact]
        public void Configuration_functions_are_found_by_an_analyser_walk()
        {
            // @@LANGUAGE sits inside the WHEN condition, so it is found only if the walk goes down
            // through CASE and the comparison; UPPER and the columns are not collected.
            var expression = Parse("CASE WHEN @@LANGUAGE = 'us_english' THEN UPPER([Name]) ELSE [Name] END").Value;
            var analyser = new ConfigurationFunctionFinder();

            analyser.Visit(expression);

            Assert.Equal(new[] { "@@LANGUAGE" }, analyser.Found);
        }

        [Theory]
        [InlineData("ROUND([Amount], 2)")]
        [InlineData("LOG([Amount])")]
        public void An_analyser_walk_passes_functions_without_their_optional_argument(string text)
        {
            var analyser = new ConfigurationFunctionFinder();

            analyser.Visit(Parse(text).Value);

            Assert.Empty(analyser.Found);
        }

        /// <summary>
        /// Records each ConfigurationFunction's SQL and does not go into it; every other element
        /// goes to base.Visit, which the tests expect to visit the element's children.
        /// </summary>
        class ConfigurationFunctionFinder : Analyser
        {
            public List<string> Found { get; } = new List<string>();

            public override void Visit(ISQLElement sqlElement)
            {
                if (sqlElement is ConfigurationFunction)
                {
                    Found.Add(sqlElement.SQL);
                    return;
                }

                base.Visit(sqlElement);
            }
        }
    }
}
