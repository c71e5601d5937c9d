/*
 * Turns an And or an Or dimension filter of three conditions into a dimension split criterion
 * against a Region dimension with two known properties. It checks the outer condition word and the
 * entity criterion made for each property. The theory runs once per combinator, and the expected
 * entity criteria are the same both times.
 */
using System.Collections.Immutable;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Extensions.RestrictionChanges;
using Dorlavex.Master.Models.Users.Restrictions;
using Xunit;

namespace Dorlavex.Tests.MasterRestrictions
{
    /// <summary>
    /// A dimension filter set through a restriction change becomes the restriction XML's dimension
    /// split criterion (Extensions.ToDimensionCriteria).
    /// </summary>
    public class RestrictionFilterCriteriaTests
    {
        /// <summary>
        /// The properties carry IDs 31 and 32, which the criteria must copy into PropertyID; no
        /// property named "Missing" exists here.
        /// </summary>
        private static readonly Dimension Region = new Dimension
        {
            ID = 3,
            Name = "Region",
            Properties = { new Property("Code", "Text", 31), new Property("Country", "Text", 32) }
        };

        /// <summary>
        /// Wraps raw strings as PropertyValue so each condition can be written on one line.
        /// </summary>
        private static ImmutableList<PropertyValue> Values(params string[] values)
            => values.Select(PropertyValue.From).ToImmutableList();

        [Theory]
        [InlineData(true, "AND")]
        [InlineData(false, "OR")]
        public void A_filter_becomes_a_criterion_of_its_conditions_on_known_properties(bool and, string outer)
        {
            // The third condition names a property Region lacks; only two criteria come out, so
            // that condition is left out, not failed on.
            var conditions = ImmutableList.Create<DimensionFilterCondition>(
                new DimensionFilterCondition.Equal(PropertyName.From("Code"), Values("N", "S")),
                new DimensionFilterCondition.NotEqual(PropertyName.From("Country"), Values("UK")),
                new DimensionFilterCondition.Equal(PropertyName.From("Missing"), Values("X")));
            DimensionFilter filter = and ? new DimensionFilter.And(conditions) : new DimensionFilter.Or(conditions);

            var criteria = filter.ToDimensionCriteria(Region);

            Assert.Equal(("Region", outer), (criteria.Dimension, criteria.Condition));
            // Equal with "N" and "S" gives Filter "N;S" and NotFilter "false", while NotEqual
            // gives NotFilter "true". ApplyFilter is "true" for both, and all of these are
            // strings.
            Assert.Collection(criteria.EntityCriteria,
                c => Assert.Equal(("Code", 31, "N;S", "false", "true"), (c.Property, c.PropertyID, c.Filter, c.NotFilter, c.ApplyFilter)),
                c => Assert.Equal(("Country", 32, "UK", "true", "true"), (c.Property, c.PropertyID, c.Filter, c.NotFilter, c.ApplyFilter)));
        }
    }
}
