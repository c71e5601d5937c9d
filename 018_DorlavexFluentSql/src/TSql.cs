using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSharpFunctionalExtensions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Dorlavex.FluentSql
{
    /// <summary>
    /// Parses T-SQL text with the SQL Server script parser (ScriptDom).
    /// </summary>
    public static class TSql
    {
        /// <returns>The parsed scalar expression, or a failure carrying the parser's messages, one per line.</returns>
        public static Result<ScalarExpression> ParseExpression(string expressionText)
        {
            if (string.IsNullOrWhiteSpace(expressionText))
            {
                return Result.Failure<ScalarExpression>("The expression is empty.");
            }

            var parser = new TSql160Parser(false);
            ScalarExpression expression;
            IList<ParseError> errors;
            using (var reader = new StringReader(expressionText))
            {
                expression = parser.ParseExpression(reader, out errors);
            }

            if (errors.Any())
            {
                return Result.Failure<ScalarExpression>(string.Join("\n",
                    errors.Select(e => $"Line {e.Line}, column {e.Column}: {e.Message}")));
            }

            return expression;
        }
    }
}
