/*
 * Base parse-stack item; Type is the symbol the parser's state strings are built from.
 */
namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	public class Expression
	{
		public string Type { get; }

		public Expression(string type)
		{
			this.Type = type;
		}

		public override string ToString()
		{
			return Type;
		}
	}
}
