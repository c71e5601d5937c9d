/*
 * Reads a JSON body keyed by database ID into a dictionary of restriction changes. It checks that
 * each "type" discriminator selects the matching union case, down to the nested filter conditions.
 * It then serializes the result, reads it back and serializes again, and requires the two outputs
 * to be the same. A second test checks that Match runs the delegate for the case the value
 * actually holds. The Posted constant and the Read helper feed the round-trip test.
 */
using System.Collections.Immutable;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Json;
using Dorlavex.Master.Models.Users.Restrictions;
using Xunit;

namespace Dorlavex.Tests.MasterRestrictions
{
    /// <summary>
    /// The restriction changes the users API posts (BulkUpdateModel.RestrictionChanges), read through
    /// DomainTypeJsonConverter as LegacyUsersController does, and written back.
    /// </summary>
    public class RestrictionChangeJsonTests
    {
        /// <summary>
        /// The keys "12" and "13" become DatabaseId keys. Entry 12 covers every nested change kind:
        /// a sub-database assignment, item visibility for a dimension and a stream, and a Set and a
        /// Clear filter change. Entry 13 is the bare Delete case.
        /// </summary>
        private const string Posted = @"{
            ""12"": {
                ""type"": ""Update"",
                ""subDatabaseAssignmentChanges"": [ { ""selection"": { ""type"": ""All"" }, ""subDatabaseName"": ""North"" } ],
                ""itemVisibilityChanges"": [
                    { ""type"": ""Dimension"", ""itemId"": 7, ""visibility"": ""hidden"", ""userSetSelection"": { ""type"": ""All"" } },
                    { ""type"": ""Stream"", ""itemId"": 2, ""visibility"": ""visible"", ""userSetSelection"": { ""type"": ""All"" } }
                ],
                ""dimensionFilterChanges"": [
                    { ""type"": ""Set"", ""dimensionId"": 3, ""filter"": { ""type"": ""Or"", ""conditions"": [
                        { ""type"": ""NotEqual"", ""property"": ""Region"", ""values"": [ ""A"", ""B"" ] } ] } },
                    { ""type"": ""Clear"", ""dimensionId"": 4 }
                ]
            },
            ""13"": { ""type"": ""Delete"" }
        }";

        /// <summary>
        /// Reads with the same converter the test later serializes with, so the round trip compares
        /// output from one converter.
        /// </summary>
        private static ImmutableDictionary<DatabaseId, RestrictionChange> Read(string json)
            => DomainTypeJsonConverter.Deserialize<ImmutableDictionary<DatabaseId, RestrictionChange>>(json);

        [Fact]
        public void A_posted_change_set_reads_into_the_union_cases_and_round_trips()
        {
            var changes = Read(Posted);

            Assert.IsType<RestrictionChange.Delete>(changes[DatabaseId.From(13)]);
            // Assert.IsType checks the case and returns the cast value, so the assertions after it
            // reach Update's members directly.
            var update = Assert.IsType<RestrictionChange.Update>(changes[DatabaseId.From(12)]);

            var sub = Assert.Single(update.SubDatabaseAssignmentChanges);
            Assert.IsType<UserSetSelection.All>(sub.Selection);
            Assert.Equal("North", sub.SubDatabaseName.Value);

            var dimension = Assert.IsType<ItemVisibilityChange.Dimension>(update.ItemVisibilityChanges[0]);
            // The tuple checks the id 7 and the lower-case "hidden", read as
            // VisibilityState.Hidden, in one assertion.
            Assert.Equal((7, VisibilityState.Hidden), (dimension.ItemId.Value, dimension.Visibility));
            Assert.Equal(VisibilityState.Visible, Assert.IsType<ItemVisibilityChange.Stream>(update.ItemVisibilityChanges[1]).Visibility);

            var set = Assert.IsType<FilterChange.Set>(update.DimensionFilterChanges[0]);
            Assert.Equal(3, set.DimensionId.Value);
            // Fails unless the filter is an Or holding exactly one condition, and that condition
            // is a NotEqual.
            var condition = Assert.IsType<DimensionFilterCondition.NotEqual>(Assert.Single(Assert.IsType<DimensionFilter.Or>(set.Filter).Conditions));
            Assert.Equal("Region", condition.Property.Value);
            // Values are wrapped types; selecting Value compares their strings in order, "A" then
            // "B".
            Assert.Equal(new[] { "A", "B" }, condition.Values.Select(v => v.Value));
            Assert.Equal(4, Assert.IsType<FilterChange.Clear>(update.DimensionFilterChanges[1]).DimensionId.Value);

            // Written back, each case carries its "type" discriminator, and reads back to the same JSON.
            var written = DomainTypeJsonConverter.Serialize(changes);
            Assert.Contains(@"""type"":""NotEqual""", written);
            Assert.Contains(@"""type"":""All""", written);
            // Compares against the written output rather than Posted, because Posted carries
            // whitespace and line breaks that the compact output lacks. Writing, reading and
            // writing again must give the identical string.
            Assert.Equal(written, DomainTypeJsonConverter.Serialize(Read(written)));
        }

        [Fact]
        public void Match_dispatches_on_the_case()
        {
            RestrictionChange change = new RestrictionChange.Delete();
            // Match returns what the delegate for the runtime case returns, here the delete
            // branch.
            Assert.Equal("delete", change.Match(update => "update", delete => "delete"));

            FilterChange clear = new FilterChange.Clear(DimensionId.From(1));
            var seen = "";
            // The delegates write to seen, so the assertion shows that the Clear branch is the one
            // that ran.
            clear.Match(set => seen = "set", c => seen = "clear");
            Assert.Equal("clear", seen);
        }
    }
}
