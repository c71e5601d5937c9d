/*
 * A leaf operand, typed "T" for the parser and printed as its raw text.
 */
namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	public class Term : Expression
	{
		private string Value { get; }

		public Term(string value)
			: base("T")
		{
			this.Value = value;
		}

		public override string ToString()
		{
			return Value;
		}
	}
}
