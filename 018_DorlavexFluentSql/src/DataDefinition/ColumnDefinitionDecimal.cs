/*
 * Column definition for decimal data types that can also take an identity with a decimal seed and
 * increment.
 */
namespace Dorlavex.FluentSql.DataDefinition
{
    using CSharpFunctionalExtensions;

    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Function;

    public class ColumnDefinitionDecimal : ColumnDefinition
    {
        internal static IResult<ColumnDefinitionDecimal, Error> Create(Identifier identifier, IDecimalDataType dataType)
        {
            return (Result<ColumnDefinitionDecimal, Error>)new ColumnDefinitionDecimal(identifier, dataType);
        }

        internal ColumnDefinitionDecimal(Identifier identifier, IDecimalDataType dataType)
            : base(identifier, dataType)
        {
        }

        /// <summary>
        /// Keeps the identifier, data type and constraints. The result is typed as
        /// ColumnDefinition, so Identity cannot be called on it a second time.
        /// </summary>
        public Result<ColumnDefinition, Error> Identity(decimal seed, decimal increment)
        {
            return new ColumnDefinitionIdentity(_identifier, _dataType, new IdentityDecimal(seed, increment), _constraints);
        }
    }
}
