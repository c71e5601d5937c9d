/*
 * Recognizes a bracketed function call among expression tokens and splits it into a name and its
 * parameter texts. ExpressionTokensAreAFunction checks the shape, and the constructor assumes that
 * check passed, reading the same trimmed inner tokens by position.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Calculation.Expressions
{
    /// <summary>
    /// A function call, e.g. "[bal(Cash, Opening)]": FunctionName "bal", Parameters "Cash" and "Opening".
    /// </summary>
    public class FunctionCallStatement : ExpressionStatement
    {
        public FunctionCallStatement(IList<ExpressionToken> tokens) : base(tokens)
        {
            var inner = TrimWhitespace(InnerTokens(Tokens));

            // Throws when no inner tokens remain, so construct only after
            // ExpressionTokensAreAFunction returns true.
            FunctionName = inner.First().Content;

            // Skips the name and "(" and drops ")"; for "[bal(Cash, Opening)]" the text "Cash,
            // Opening" splits into "Cash" and "Opening", while "()" yields an empty list rather
            // than one empty name.
            var parameterText = string.Concat(inner.Skip(2).Take(inner.Count - 3).Select(token => token.Content));
            Parameters = parameterText.Trim().Length == 0
                ? new List<string>()
                : parameterText.Split(',').Select(parameter => parameter.Trim()).ToList();
        }

        public string FunctionName { get; }

        public IList<string> Parameters { get; }

        /// <summary>
        /// "[" name "(" parameters separated by "," ")" "]", with no brackets inside the parameters.
        /// </summary>
        public static bool ExpressionTokensAreAFunction(IList<ExpressionToken> tokens)
        {
            var inner = TrimWhitespace(InnerTokens(tokens));

            if (inner.Count < 3
                || inner[0].Type != TokenType.Name
                || inner[1].Type != TokenType.OpeningBracket
                || inner[inner.Count - 1].Type != TokenType.ClosingBracket)
            {
                return false;
            }

            return inner.Skip(2).Take(inner.Count - 3)
                .All(token => token.Type == TokenType.Name || token.Type == TokenType.Numeric
                    || token.Type == TokenType.Whitespace || token.Type == TokenType.ParamSeparator);
        }

        /// <summary>
        /// Trims only the ends, so "[ bal(x) ]" still matches while spaces inside the parentheses
        /// stay.
        /// </summary>
        private static IList<ExpressionToken> TrimWhitespace(IList<ExpressionToken> tokens)
        {
            return tokens
                .SkipWhile(token => token.Type == TokenType.Whitespace)
                .Reverse()
                .SkipWhile(token => token.Type == TokenType.Whitespace)
                .Reverse()
                .ToList();
        }
    }
}
