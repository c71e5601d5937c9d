/*
 * Parses restriction XML and rewrites each entity-criteria Filter under DimensionSplitCriteria.
 * User placeholders are replaced by the user's territory or group values, and the tokens are
 * de-duplicated and sorted into one semicolon-joined string. Substitution values come from an
 * optional delegate, called at most once per instance and only when a placeholder is met. The
 * nested Entity, EntityCriteria and DimensionCriteria classes are read-only wrappers over the
 * RestrictionXml types, and implicit conversions unwrap each one back to its value.
 */
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.SharedModels
{
    public record NormalizedRestriction
    {
        /// <summary>
        /// More than one value, all null or whitespace, yields a lone divider: ["", " "] gives ";",
        /// while [] and [""] give "". Otherwise ["b", "A", "b"] becomes "A;b". Distinct compares
        /// case-sensitively while ordering ignores case, so "a" and "A" both remain. The sequence
        /// is enumerated several times, which is why the constructor passes an array.
        /// </summary>
        public static string SortedDistinctPropertyValues(IEnumerable<string> values)
        {
            if (values.Count() > 1)
                if (values.All(string.IsNullOrWhiteSpace))
                    return DIVIDER_STRING;
            return string.Join(DIVIDER_STRING, values.Distinct().OrderBy(s => s, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The split character and the join string must stay the same divider, or normalised
        /// filters would no longer split back into their tokens.
        /// </summary>
        public const char DIVIDER_CHAR = ';';
        public const string DIVIDER_STRING = ";";
        /// <summary>
        /// Placeholders match only a whole token, ignoring case, and are not trimmed first.
        /// </summary>
        public const string USER_TERRITORY_PLACEHOLDER = "{{user:territory}}";
        public const string USER_GROUP_PLACEHOLDER = "{{user:group}}";

        private readonly RestrictionXml restriction;

        private NormalizedRestriction(string restrictionXml, Func<(string territory, string group)> fetchSubstitutions)
        {
            restriction = RestrictionXml.FromXml(restrictionXml);
            if (Value == null)
                return;
            (string territory, string group)? substitutions = null;
            (string territory, string group)? FetchSubstitutions() =>
                fetchSubstitutions == null ? null : (substitutions ??= fetchSubstitutions());
            foreach (RestrictionXml.EntityCriteria entityCriteria in
                Value.DimensionSplitCriteria
                .SelectMany(s => s.EntityCriteria))
            {
                // Example: Filter "{{user:territory}};North" with territory "South;East" gives the
                // tokens South, East and North, and is stored as "East;North;South".
                string criteria = SortedDistinctPropertyValues(
                    entityCriteria.Filter
                    .Split(DIVIDER_CHAR)
                    .SelectMany(criteria =>
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(criteria, USER_TERRITORY_PLACEHOLDER))
                            return FetchSubstitutions()?.territory?.Split(DIVIDER_CHAR) ?? Enumerable.Empty<string>();
                        if (StringComparer.OrdinalIgnoreCase.Equals(criteria, USER_GROUP_PLACEHOLDER))
                            return FetchSubstitutions()?.group?.Split(DIVIDER_CHAR) ?? Enumerable.Empty<string>();
                        return new[] { criteria };
                    })
                    .ToArray());
                // Only Filter is rewritten, and NotFilter is left as parsed.
                entityCriteria.Filter = criteria;
            }
        }
        /// <summary>
        /// Serialises xml and reparses it, so the filters rewritten are those of the instance
        /// parsed from that string.
        /// </summary>
        public NormalizedRestriction(RestrictionXml xml, Func<(string territory, string group)> fetchSubstitutions = null) : this(xml?.ToString(), fetchSubstitutions)
        {
        }

        public RestrictionXml Value => restriction;

        /// <summary>
        /// Builds a new wrapper list on each access, so changes to the returned list do not reach
        /// Value.
        /// </summary>
        public List<DimensionCriteria> DimensionSplitCriteria => Value.DimensionSplitCriteria?.Select(s => new DimensionCriteria(s)).ToList();

        /// <summary>
        /// A null NormalizedRestriction converts to null rather than throwing.
        /// </summary>
        public static implicit operator RestrictionXml(NormalizedRestriction normalized) => normalized?.Value;

        public static NormalizedRestriction Parse(string xmlString, Func<(string territory, string group)> fetchSubstitutions) => new NormalizedRestriction(xmlString, fetchSubstitutions);

        public class Entity
        {
            public Entity(RestrictionXml.Entity value)
            {
                Value = value;
            }

            public RestrictionXml.Entity Value { get; }

            public static implicit operator RestrictionXml.Entity(Entity normalized) => normalized?.Value;

            public string ID => Value.ID;
        }

        public class EntityCriteria
        {
            public EntityCriteria(RestrictionXml.EntityCriteria value)
            {
                Value = value;
            }

            public RestrictionXml.EntityCriteria Value { get; }

            public static implicit operator RestrictionXml.EntityCriteria(EntityCriteria normalized) => normalized?.Value;

            public string ApplyFilter => Value.ApplyFilter;

            public string Dimension => Value.Dimension;

            public List<Entity> Entity => Value.Entity?.Select(entity => new Entity(entity)).ToList();

            public string Filter => Value.Filter;

            public string NotFilter => Value.NotFilter;

            public string Property => Value.Property;

            public int PropertyID => Value.PropertyID;
        }

        public class DimensionCriteria
        {
            public DimensionCriteria(RestrictionXml.DimensionCriteria value)
            {
                Value = value;
            }

            public RestrictionXml.DimensionCriteria Value { get; }

            public static implicit operator RestrictionXml.DimensionCriteria(DimensionCriteria normalized) => normalized?.Value;

            public string Condition => Value.Condition;

            public string Dimension => Value.Dimension;

            public List<EntityCriteria> EntityCriteria => Value.EntityCriteria?.Select(s => new EntityCriteria(s)).ToList();
        }
    }
}
