using System.Collections.Generic;

namespace Dorlavex.Query.ListEntities
{
    /// <summary>
    /// Represents a database entity result.
    /// </summary>
    /// <param name="Name">The name of the entity.</param>
    /// <param name="Value">The value of the entity.</param>
    public record DatabaseEntityResult(string Name, string Value);

    /// <summary>
    /// Represents a database entity and its properties result.
    /// </summary>
    /// <param name="Name">The name of the entity.</param>
    /// <param name="Value">The value of the entity.</param>
    /// <param name="Properties">The list of properties for the entity.</param>
    public record DatabaseEntityAndPropertiesResult(string Name, string Value, IEnumerable<DatabaseEntityProperty> Properties);

    /// <summary>
    /// Represents a database entity property.
    /// </summary>
    /// <param name="Name">The name of the property.</param>
    /// <param name="Value">The value of the property.</param>
    public record DatabaseEntityProperty(string Name, string Value);
}
