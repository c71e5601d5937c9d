/*
 * A variable name must pass the base identifier validation and must also start with @; otherwise
 * Create returns the error.
 */
using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.Expression {
    public class VariableName : Identifier {
        protected VariableName(string identifier) : base(identifier) { }

        /// <summary>
        /// As with other identifiers, this implicit conversion throws on an invalid name, for
        /// example one that lacks the leading @.
        /// </summary>
        public static implicit operator VariableName(string identifier) =>
            Create(identifier).Value;

        public static new IResult<VariableName, Error> Create(string identifier) =>
            Validate(identifier)
                .Bind(i => ValidateVariableName(i))
                .Map(i => new VariableName(i));

        protected static Result<string, Error> ValidateVariableName(string identifier) =>
            identifier.StartsWith("@")
                ? (Result<string, Error>)identifier
                : VariableNameMustStartWithAt;

        static Error VariableNameMustStartWithAt =>
            new Error("Variable name must start with an at (@) sign.");

        public override string SQL => _identifier;
    }
}
