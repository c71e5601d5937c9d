/*
 * String value object for S3 key prefixes. The / operator trims trailing slashes from the left
 * side, joins with one slash and ends with one slash, so "a/" / "b" gives "a/b/". Blank strings
 * and null longs become empty prefixes.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Contexts.Item.Storage
{
	public class Prefix: SimpleValueObject<string>
	{
		public Prefix(string value) : base(value) { }

		public Prefix(long value) : base(value.ToString()) { }

		public static implicit operator Prefix(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return new Prefix(string.Empty);

			return new Prefix(value);
		}

		public static implicit operator Prefix(long value)
		{
			return new Prefix(value);
		}

		public static implicit operator Prefix(long? value)
		{
			if (value.HasValue)
				return new Prefix(value.Value);

			return new Prefix(string.Empty);
		}

		public static Prefix operator /(Prefix a, Prefix b)
		{
			return $"{((string)a).TrimEnd('/')}/{(string)b}".TrimEnd('/') + "/";
		}
	}
}
