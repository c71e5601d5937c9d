/*
 * Checks how a user's stored restriction JSON becomes the filter tree for grids. Placeholders such
 * as %%user.team%% are filled from the user, and the user's own records are always included.
 * Entity-specific variants map the rules onto their own owner columns, and the result is combined
 * with a caller's filter. The grid processor must reject bad requests before any SQL runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.CRM.Helpers;
using Newtonsoft.Json;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.CRM
{
    /// <summary>
    /// The per-user restriction filters that decide which accounts, contacts, leads and activities a
    /// user sees and may edit.
    /// </summary>
    public class GridRequestFilterTests
    {
        /// <summary>
        /// Serialises the two rule sets into the JSON shape the restriction property holds:
        /// ViewAndEdit for editing and View for reading only.
        /// </summary>
        private static string Restriction(Filter viewAndEdit, Filter view = null)
        {
            return JsonConvert.SerializeObject(new { ViewAndEdit = viewAndEdit, View = view });
        }

        /// <summary>
        /// Collects only the leaf conditions, those with no grouped filters, in the order
        /// DoRecursive visits them.
        /// </summary>
        private static IEnumerable<Filter> Leaves(Filter filter)
        {
            var leaves = new List<Filter>();
            filter.DoRecursive(f => { if (f.GroupedFilters == null) leaves.Add(f); });
            return leaves;
        }

        [Fact]
        public void A_user_sees_what_they_own_or_what_their_rules_allow_with_placeholders_filled_in()
        {
            var user = CRMTestUsers.User(id: 7, team: "North", restriction: Restriction(
                viewAndEdit: new Filter { Column = "owner.team", Type = "Equals", Value1 = "%%user.team%%" },
                view: new Filter { Column = "owner.territory", Type = "Equals", Value1 = "EU" }));

            var editable = GridRequestFilterUtilities.GetUserRestrictionAsAccountFilter(user, true);
            var visible = GridRequestFilterUtilities.GetUserRestrictionAsAccountFilter(user, false);

            // Grouping "Or" makes the rules widen access. The first leaf is always the ownership
            // rule (owner.id equal to the user's ID), and only the visible filter also gets the
            // View rule.
            Assert.Equal("Or", editable.Grouping);
            Assert.Equal(new[] { "owner.id=7", "owner.team=North" }, Leaves(editable).Select(f => $"{f.Column}={f.Value1}"));
            Assert.Equal(new[] { "owner.id=7", "owner.team=North", "owner.territory=EU" }, Leaves(visible).Select(f => $"{f.Column}={f.Value1}"));
        }

        [Fact]
        public void A_rule_on_an_empty_user_value_matches_nothing_rather_than_blank_rows()
        {
            // The placeholder is in upper case, so it matches whatever its case, and the team is
            // null.
            var user = CRMTestUsers.User(team: null, restriction: Restriction(new Filter { Column = "owner.team", Type = "Equals", Value1 = "%%USER.TEAM%%" }));

            var filter = GridRequestFilterUtilities.GetUserRestrictionAsAccountFilter(user, true);

            // Index 1 because index 0 is the ownership rule; the rule with the empty value becomes
            // a "None" filter with no column instead of comparing against blank.
            var teamRule = filter.GroupedFilters[1];
            Assert.Equal("None", teamRule.Type);
            Assert.Null(teamRule.Column);
        }

        [Fact]
        public void Semicolon_placeholders_expand_into_the_values_of_an_In_rule()
        {
            // "N;;S; " splits on semicolons into N, S and parts that are empty or only whitespace,
            // which are dropped.
            var user = CRMTestUsers.User(territory: "N;;S; ", restriction: Restriction(new Filter
            {
                Column = "owner.territory",
                Type = "In",
                Values = new List<object> { "%%user.territory.semicolon%%", "%%user.team%%", 5 }
            }));

            var rule = GridRequestFilterUtilities.GetUserRestrictionAsLeadFilter(user, true).GroupedFilters[1];

            // The team is empty, so its placeholder is dropped; other values become text.
            Assert.Equal(new object[] { "N", "S", "5" }, rule.Values);
        }

        /// <summary>
        /// Only All, Equals and In can be turned into a restriction; any other operator throws
        /// NotSupportedException rather than being ignored.
        /// </summary>
        [Theory]
        [InlineData("Like")]
        [InlineData("GreaterThan")]
        public void Restrictions_with_other_operators_than_All_Equals_and_In_are_refused(string type)
        {
            var user = CRMTestUsers.User(restriction: Restriction(new Filter { Column = "owner.team", Type = type, Value1 = "x" }));

            Assert.Throws<NotSupportedException>(() => GridRequestFilterUtilities.GetUserRestrictionAsAccountFilter(user, true));
        }

        [Fact]
        public void Contacts_and_activities_reach_the_account_rules_through_their_own_owner_columns()
        {
            var user = CRMTestUsers.User(id: 3, team: "T", restriction: Restriction(new Filter { Column = "OwnerID", Type = "In", Values = new List<object> { "%%user.id%%" } }));

            var contactColumns = Leaves(GridRequestFilterUtilities.GetUserRestrictionAsContactFilter(user, true)).Select(f => f.Column).ToList();
            var activityColumns = Leaves(GridRequestFilterUtilities.GetUserRestrictionAsActivityFilter(user, true)).Select(f => f.Column).ToList();

            // After the contact's own owner.id come two leaves on accountowner.id, so rules on
            // OwnerID reach a contact through its account's owner.
            Assert.Equal(new[] { "owner.id", "accountowner.id", "accountowner.id" }, contactColumns);
            // Activities are matched through their campaign, contact, lead and the contact's
            // account owner columns, with different casing per column.
            Assert.Contains("CAMPAIGN.OWNERID", activityColumns);
            Assert.Contains("contactid", activityColumns);
            Assert.Contains("leadowner.id", activityColumns);
            Assert.Contains("contactowner.id", activityColumns);
            Assert.Contains("contactaccountowner.id", activityColumns);
        }

        [Fact]
        public void A_callers_filter_can_only_narrow_the_restriction()
        {
            var request = new GridRequest
            {
                Columns = new List<string> { "ID", "Name" },
                Filter = new Filter { Column = "Name", Type = "Like", Value1 = "Acme" },
                SortColumn = "Name",
                Skip = 20,
                Take = 10
            };
            var restriction = GridRequestFilterUtilities.NewUserIsOwnerFilter();

            var combined = GridRequestFilterUtilities.NewGridRequestFromGridRequestAndRestrictionFilter(request, restriction);

            // The caller's filter comes first and the restriction second, both the same instances,
            // joined with And so the caller can only narrow.
            Assert.Equal("And", combined.Filter.Grouping);
            Assert.Same(request.Filter, combined.Filter.GroupedFilters[0]);
            Assert.Same(restriction, combined.Filter.GroupedFilters[1]);
            Assert.Equal(new[] { "ID", "Name" }, combined.Columns);
            // Columns, paging and sort are copied unchanged from the caller's request.
            Assert.Equal((20, 10, "Name"), (combined.Skip, combined.Take, combined.SortColumn));
            // With no caller filter, the restriction itself becomes the filter, not a group of
            // one.
            Assert.Same(restriction, GridRequestFilterUtilities.NewGridRequestFromGridRequestAndRestrictionFilter(new GridRequest(), restriction).Filter);
        }

        [Fact]
        public void Grids_refuse_requests_that_would_put_unsafe_or_unknown_columns_into_SQL()
        {
            // Built with no database and no owners, so every refusal below must come before any
            // query.
            var processor = new AccountGridProcessor(null, new Lazy<IEnumerable<Dorlavex.CRM.Models.CRMOwner>>(() => null));

            // A request with no columns is an ArgumentException.
            Assert.Throws<ArgumentException>(() => processor.Process(new GridRequest()));
            // Assert.Throws needs the exact type, so these two failures must be plain Exception,
            // not a subclass.
            var invalid = Assert.Throws<Exception>(() => processor.Process(new GridRequest { Columns = new List<string> { "Name]; drop table [Contact" } }));
            Assert.StartsWith("Invalid column name", invalid.Message);
            // The account grid refuses the ID-and-editable request, with a message naming
            // IsEditable.
            var editable = Assert.Throws<Exception>(() => processor.Process(GridRequestFilterUtilities.NewGridRequestWithIDEqualsAndIsEditableFilter(1)));
            Assert.Contains("IsEditable", editable.Message);
        }
    }
}
