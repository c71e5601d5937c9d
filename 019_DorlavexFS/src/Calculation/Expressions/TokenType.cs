namespace Dorlavex.FS.Calculation.Expressions
{
    /// <summary>
    /// The kind of characters an expression token holds (see RegexPatterns).
    /// </summary>
    public enum TokenType
    {
        Unknown,
        Whitespace,
        Numeric,
        StartingKeyword,
        Name,
        OpeningBracket,
        ClosingBracket,
        EndingKeyword,
        Operator,
        ParamSeparator
    }
}
