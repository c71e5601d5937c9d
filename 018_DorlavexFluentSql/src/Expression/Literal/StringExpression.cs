namespace Dorlavex.FluentSql.Expression.Literal
{
    public class StringExpression : LiteralExpression
    {
        private readonly string _value;

        internal StringExpression(string value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                // Each single quote is doubled, so O'Brien renders as N'O''Brien'; the N keeps
                // characters outside the database code page. A null string renders as NULL rather
                // than an empty string.
                if (_value != null)
                    return "N'" + _value.Replace("'", "''") + "'";

                return Null.Value.SQL;
            }
        }
    }

    public static class StringExtensions
    {
        public static SQLExpression Literal(this string value)
        {
            return new StringExpression(value);
        }

        public static AliasedExpression As(this string value, Identifier alias)
        {
            // Unlike Literal, As treats the string as an identifier, so "name".As(x) aliases a
            // column, not a text value.
            return ((Identifier)value).As(alias);
        }

        public static SQLExpression Literal(this char value)
        {
            return new StringExpression(value.ToString());
        }

        public static AliasedExpression As(this char value, Identifier alias)
        {
            // The char is likewise treated as a one-character identifier here, while Literal
            // quotes it as text.
            return ((Identifier)value.ToString()).As(alias);
        }
    }
}
