/*
 * Converts dimension filter conditions into restriction XML criteria. ToDimensionCriteria matches
 * a filter as AND or OR, and BuildFilter wraps the converted conditions with that outer condition
 * and the dimension name. Each condition is matched as equal or not-equal, its property is looked
 * up by name among the dimension's properties, and it becomes an EntityCriteria. Conditions whose
 * property is not found are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Models.Users.Restrictions;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Extensions.RestrictionChanges;

public static class Extensions
{
    public static List<RestrictionXml.EntityCriteria> ToEntityCriteria(
        this IEnumerable<DimensionFilterCondition> conditions,
        Dimension dimension
    )
    {
        // Equal conditions set NotFilter to "false" and not-equal ones set it to "true"; the
        // result is then filtered to remove null criteria.
        return conditions.Select(c => c.Match<RestrictionXml.EntityCriteria>(
                equal: equal => CreateEntityCriteria("false", dimension.Properties
                    .FirstOrDefault(p => p.Name == equal.Property.Value), equal.Values),
                notEqual: notEqual => CreateEntityCriteria("true", dimension.Properties
                    .FirstOrDefault(p => p.Name == notEqual.Property.Value), notEqual.Values)))
            .Where(c => c is not null)
            .ToList();

        // Returns null for an unknown property; otherwise ApplyFilter is always "true" and the
        // values are joined with ';', so values A and B give the filter "A;B".
        RestrictionXml.EntityCriteria CreateEntityCriteria(string notFilter, Property property,
            IEnumerable<PropertyValue> values)
        {
            if (property is null)
                return null;

            return new RestrictionXml.EntityCriteria
            {
                ApplyFilter = "true",
                NotFilter = notFilter,
                Filter = string.Join(";", values.Select(v => v.Value)),
                Dimension = dimension.Name,
                Property = property.Name,
                PropertyID = property.ID
            };
        }
    }

    public static RestrictionXml.DimensionCriteria ToDimensionCriteria(
        this DimensionFilter filter,
        Dimension dimension)
        => filter.Match(
            and: and => BuildFilter("AND", dimension, and.Conditions),
            or: or => BuildFilter("OR", dimension, or.Conditions));

    internal static RestrictionXml.DimensionCriteria
        BuildFilter(string outerCondition, Dimension dimension,
            IEnumerable<DimensionFilterCondition> conditions)
        => new()
        {
            Dimension = dimension.Name,
            Condition = outerCondition,
            EntityCriteria = conditions.ToEntityCriteria(dimension)
        };
}
