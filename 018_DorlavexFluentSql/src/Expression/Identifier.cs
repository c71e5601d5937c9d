/*
 * Represents a validated SQL name rendered in square brackets. Create and CreateOptional check the
 * raw string through Validate and return a result instead of throwing. The implicit conversion
 * from string reads the result's Value, so it throws on an invalid name. Equality and hashing both
 * ignore trailing whitespace, which keeps the two consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.Expression
{
    public class Identifier : SQLExpression, IEquatable<Identifier>
    {
        protected readonly string _identifier;
        
        protected Identifier(string identifier)
        {
            this._identifier = identifier;
        }

        public static implicit operator Identifier(string identifier)
        {
            return Create(identifier).Value;
        }

        /// <summary>
        /// A null or blank name fails first. The 128-character limit counts the raw name before
        /// escaping, so "a]b" counts 3 characters even though it renders as 6.
        /// </summary>
        protected static Result<string, Error> Validate(string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return IdentifierCantBeEmpty;
            }

            if (identifier.Length > 128)
            {
                return IdentifierTooLong;
            }

            return identifier;
        }

        public static IResult<Identifier, Error> Create(string identifier)
        {
            return Validate(identifier).Map(i => new Identifier(i));
        }

        /// <summary>
        /// When the predicate returns false, the name is not validated at all and the result
        /// succeeds with no identifier. A null predicate throws before anything else runs.
        /// </summary>
        public static IResult<Maybe<Identifier>, Error> CreateOptional(Func<string, bool> when, string identifier)
        {
            if (when == null)
            {
                throw new ArgumentNullException(nameof(when));
            }
            // When the predicate is true but the name is invalid, the validation failure is
            // returned as a failed result.
            Result<Maybe<Identifier>, Error> result = when(identifier) ? Validate(identifier).Map(i => (Maybe<Identifier>)new Identifier(i)) : (Maybe<Identifier>)Maybe.None;
            return result;
        }

        private static Error IdentifierCantBeEmpty => new Error("Identifier cannot be empty.");

        private static Error IdentifierTooLong => new Error("Identifier cannot be longer than 128 characters.");

        /// <summary>
        /// A closing bracket is doubled so it stays inside the quotes: "a]b" becomes "[a]]b]".
        /// </summary>
        public override string SQL => "[" + _identifier.Replace("]", "]]") + "]";

        public override string ToString() => SQL;

        public string Unescaped => _identifier;

        public override bool Equals(object obj)
        {
            var identifier = obj as Identifier;
            if (identifier == null)
            {
                return false;
            }

            return Equals(identifier);
        }

        public bool Equals(Identifier other)
        {
            if (other == null)
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive after trimming only trailing
            // whitespace. So "Name " equals "Name", but " Name" and "name" do not.
            return _identifier.TrimEnd() == other._identifier.TrimEnd();
        }

        public override int GetHashCode()
        {
            return _identifier.TrimEnd().GetHashCode();
        }

        public override IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
}
