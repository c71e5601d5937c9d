namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	/// <summary>
	/// Token kinds the tokenizer emits and the parser's grammar reads.
	/// </summary>
	public enum TokenType
	{
		Term,
		OpenParen,
		ClosedParen,
		PlusMinus,
		AsteriskSlashPercentage,
		Circumflex,
		End
	}
}
