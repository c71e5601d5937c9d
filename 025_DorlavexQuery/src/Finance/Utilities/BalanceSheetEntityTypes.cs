/*
 * Chooses a balance-sheet entity type from a parameter list and defines records for a dimension
 * entity and its child entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.Finance.Utilities;

public class BalanceSheetEntityTypes
{
    public static BalanceSheetEntityType GetEntityType(IEnumerable<string> parameters)
    {
        // Two or fewer parameters give Average. Otherwise the last parameter is parsed ignoring
        // case, and a value that does not parse gives the enum's default.
        if (parameters.Count() <= 2)
        {
            return BalanceSheetEntityType.Average;
        }

        Enum.TryParse(parameters.Last(), true, out BalanceSheetEntityType entityType);
        return entityType;
    }
}

public record EntityInfo(DimensionEntity DimensionEntity, IList<DimensionEntity> ChildDimensionEntities)
{
    /// <summary>
    /// Builds a new dictionary on every access; if two entities share a Dimension, ToDictionary
    /// throws.
    /// </summary>
    public IDictionary<string, DimensionEntity> EntitiesByDimension =>
        new[] { DimensionEntity }.Concat(ChildDimensionEntities).ToDictionary(d => d.Dimension);
}

public record DimensionEntity(string Dimension, string Code, IDictionary<string, object> PropertiesByName);
