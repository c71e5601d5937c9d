/*
 * Column definition that carries an identity. The integer and decimal Identity methods create it,
 * passing along their constraints.
 */
namespace Dorlavex.FluentSql.DataDefinition
{
    using Expression;
    using Function;

    public class ColumnDefinitionIdentity : ColumnDefinition
    {
        public ColumnDefinitionIdentity(Identifier identifier, IDataType dataType, Identity identity, ColumnConstraints constraints)
            : base(identifier, dataType, identity, constraints)
        {
        }
    }
}
