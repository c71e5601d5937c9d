/*
 * One shared instance renders the DEFAULT keyword wherever a literal value is expected.
 */
namespace Dorlavex.FluentSql.Expression.Literal
{
    public class Default : LiteralExpression
    {
        private Default() { }

        public static Default Value { get; } = new Default();

        public override string SQL => "DEFAULT";
    }
}
