/*
 * A binary operation node. Its Type is "T", so once reduced the parser treats it like a single
 * term.
 */
namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	public class Calculation : Expression
	{
		public string Operator { get; set; }

		public Expression Left { get; set; }

		public Expression Right { get; set; }

		public Calculation()
			: base("T")
		{

		}

		public override string ToString()
		{
			return string.Format("({0}{1}{2})", Left, Operator, Right);
		}
	}
}
