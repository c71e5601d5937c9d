namespace Dorlavex.Query.QueryProcessing.Expressions.Tokenizers
{
    /// <summary>
    /// States of the tokenizer's state machine.
    /// </summary>
    public enum TokenizerState
    {
        Initial,
        Operator,
        Term,
        ClosedParen,
        NegativeNumber
    }
}
