/*
 * Rewrites a column's expression by lexing it, parsing the tokens and storing the parser result's
 * string form back on the column. Expressions that are null or start with "^" are left as they
 * are. Any exception is logged with the text, and the column keeps its old expression because the
 * assignment happens only after parsing succeeds.
 */
using System;
using NLog;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;
using Dorlavex.Query.QueryProcessing.Expressions.Lexers;
using Dorlavex.Query.QueryProcessing.Expressions.Parsers;
using Dorlavex.Query.QueryProcessing.Expressions.Tokenizers;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.Expressions
{

    public class ColumnExpressionPrecedenceGuard
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ILexer _lexer;
        private readonly IParser _parser;

        public ColumnExpressionPrecedenceGuard()
        {
            _parser = new Parser(new StackBuilder());
            _lexer = new Lexer(new Tokenizer(new TokenBuilder()));
        }

        public ColumnExpressionPrecedenceGuard(ILexer lexer, IParser parser)
        {
            _lexer = lexer;
            _parser = parser;
        }

        public void SetParenthesisInExpression(Column column)
        {
            if (column.Expression == null || column.Expression.StartsWith("^"))
            {
                return;
            }

            try
            {
                _lexer.Lex(column.Expression);
                // Parse reads the lexer's Result, so Lex must run first on the same lexer
                // instance.
                _parser.Parse(_lexer.Result);
                column.Expression = _parser.Result.ToString();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error while parsing expression: {Expression}", column.Expression);
            }
        }
    }
}
