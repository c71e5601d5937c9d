/*
 * A lexed token: its category and source text.
 */
namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	public class Token
	{
		public TokenType Type { get; set; }

		public string Value { get; set; }
	}
}
