/*
 * Column definition for integer data types that can also take an identity with an integer seed and
 * increment.
 */
namespace Dorlavex.FluentSql.DataDefinition
{
    using CSharpFunctionalExtensions;

    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Function;

    public class ColumnDefinitionInteger : ColumnDefinition
    {
        internal static IResult<ColumnDefinitionInteger, Error> Create(Identifier identifier, IIntegerDataType dataType)
        {
            return (Result<ColumnDefinitionInteger, Error>)new ColumnDefinitionInteger(identifier, dataType);
        }

        internal ColumnDefinitionInteger(Identifier identifier, IIntegerDataType dataType)
            : base(identifier, dataType)
        {
        }

        /// <summary>
        /// Keeps the identifier, data type and constraints. The result is typed as
        /// ColumnDefinition, so only the shared constraint methods remain after this call.
        /// </summary>
        public Result<ColumnDefinition, Error> Identity(int seed, int increment)
        {
            return new ColumnDefinitionIdentity(_identifier, _dataType, new IdentityInteger(seed, increment), _constraints);
        }
    }
}
