namespace Dorlavex.Query.QueryProcessing.Expressions.Tokenizers
{
    /// <summary>
    /// Events the lexer's callbacks fire into the tokenizer.
    /// </summary>
    public enum TokenizerEvent
    {
        Operator,
        Term,
        Minus,
        ClosedParen
    }
}
