/*
 * Checks user input for a transformed column. The alias must form an Identifier. The expression
 * text must parse as T-SQL, convert to an SQLExpression and contain no configuration functions.
 * Each step returns a Result, and Bind stops at the first failure, so callers get either the value
 * or one message.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql;
using Dorlavex.FluentSql.Expression;
using System;
using System.Linq;

namespace Dorlavex.Master.Databases.Design
{
    public static class TransformedColumnMap
    {
        /// <returns>New identifier, or failure result with message.</returns>
        public static Result<Identifier> CreateIdentifier(string alias)
        {
            var aliasResult = Identifier.Create(alias);
            if (aliasResult.IsFailure)
            {
                // Only the error message is kept, so callers get a plain string failure.
                return Result.Failure<Identifier>(aliasResult.Error.Message);
            }
            return aliasResult.Value;
        }

        /// <returns>New expression, or failure result with message.</returns>
        public static Result<SQLExpression> AttemptToCreateSQLExpression(string expressionText)
        {
            // Parsing runs first, so the unwanted-expression check only sees text that parsed and
            // converted.
            return AttemptToParseExpression(expressionText)
                .Bind(FilterOutUnwantedExpressions);
        }

        private static Result<SQLExpression> AttemptToParseExpression(string expressionText)
        {
            return TSql.ParseExpression(expressionText)
                .Bind(tree => Result.Try(() => new SQLExpressionVisitor().Visit(tree), ex => ex.Message));
        }

        private static Result<SQLExpression> FilterOutUnwantedExpressions(SQLExpression expression)
        {
            var analyser = new TransformColumnUnwantedExpressionAnalyser();
            analyser.Visit(expression);

            if (!analyser.UnwantedExpressionReasons.Any())
            {
                return expression;
            }

            // Every reason is reported, one per line.
            return Result.Failure<SQLExpression>(string.Join(Environment.NewLine, analyser.UnwantedExpressionReasons));
        }
    }
}
