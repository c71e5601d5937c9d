/*
 * One shared instance renders NULL; the other literal types reuse its text for missing values.
 */
namespace Dorlavex.FluentSql.Expression.Literal
{
    public class Null : LiteralExpression
    {
        private Null() { }

        public static Null Value { get; } = new Null();

        public override string SQL => "NULL";
    }
}
