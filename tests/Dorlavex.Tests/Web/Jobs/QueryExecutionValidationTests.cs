/*
 * Builds a one-column query of a given mode and expression and runs
 * CustomColumnExpressionValidation.ApplyTo on it. Ordinary or absent expressions, and modes other
 * than Custom, are expected to pass. A Custom query reading a server variable is expected to throw
 * NotAuthorisedException.
 */
using Dorlavex.Models.QueryExecution.Validation;
using Dorlavex.QueryModels;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// The check the query engine (and the subscription and export jobs through it) runs on custom
    /// queries before executing them.
    /// </summary>
    public class QueryExecutionValidationTests
    {
        /// <summary>
        /// Each call builds a fresh query, so no case sees columns added by another. The header is
        /// fixed so that only the mode and the expression vary.
        /// </summary>
        private static QueryXml Query(string mode, string expression)
        {
            var query = new QueryXmlBuilder().WithMode(mode).QueryXml;
            query.Columns.Add(new QueryXmlColumnBuilder().WithExpression(expression).WithHeader("Value"));
            return query;
        }

        [Theory]
        [InlineData("Custom", "[1]-[2]")]
        [InlineData("Custom", null)]
        [InlineData("Total", "@@VERSION")]
        public void Ordinary_expressions_and_other_modes_pass(string mode, string expression)
        {
            new CustomColumnExpressionValidation().ApplyTo(Query(mode, expression));
        }

        [Fact]
        public void A_custom_query_reading_server_variables_is_refused()
        {
            Assert.Throws<NotAuthorisedException>(() => new CustomColumnExpressionValidation().ApplyTo(Query("Custom", "@@SERVERNAME")));
        }
    }
}
