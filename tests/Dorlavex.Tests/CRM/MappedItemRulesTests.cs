/*
 * Checks that the CRM mapped-item rules reject bad input before anything is saved. Each case
 * builds the items and their property mappings in memory, calls the mapped-item repository of a
 * test CRM context, and asserts either the validation message code or an authorisation refusal.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.CRM
{
    /// <summary>
    /// The sync mappings that an update merges into the contact table are checked as a whole
    /// before anything is saved.
    /// </summary>
    public class MappedItemRulesTests
    {
        /// <summary>
        /// Flattens every report's messages and takes Single, so a test also fails if validation
        /// raised more than one message or none.
        /// </summary>
        private static string Message(NotValidException ex) => ex.Reports.SelectMany(r => r.Messages).Single().Value;

        /// <summary>
        /// Each target gets a source property of "src" plus the target, e.g. "Number" maps from
        /// "srcNumber".
        /// </summary>
        private static List<PropertyMapping> Mappings(params string[] targets) => targets.Select(t => new PropertyMapping { TargetProperty = t, SyncItemSourceProperty = "src" + t }).ToList();

        /// <summary>
        /// The cases cover three ways to break the sequence: a gap (0, 2, 3), a duplicate (0, 0,
        /// 1), and a start above zero (1, 2).
        /// </summary>
        [Theory]
        [InlineData(new[] { 0, 2, 3 })]
        [InlineData(new[] { 0, 0, 1 })]
        [InlineData(new[] { 1, 2 })]
        public void Replacing_the_mapped_items_needs_their_sequences_to_run_from_zero_without_gaps(int[] sequences)
        {
            var crm = CRMTestUsers.Context(CRMTestUsers.SuperUser());
            // Every item is a fresh MappedItem with its own SyncItem name and the same Number and
            // Name mappings, so the sequence is the only thing wrong.
            var items = sequences.ToDictionary(s => new MappedItem { Sequence = s, Type = "Account", SyncSource = "ERP", SyncItem = "Customers" + s }, s => Mappings("Number", "Name"));

            var ex = Assert.Throws<NotValidException>(() => crm.MappedItems.ReplaceItemsAndPropertyMappingsForEntity(items, "Account"));

            Assert.Equal("ITEM_SEQUENCE_ORDERING_IS_INVALID", Message(ex));
        }

        /// <summary>
        /// Opportunity is not a contact type, Lead lacks Number, and Contact lacks Name, so each
        /// case fails on exactly one rule.
        /// </summary>
        [Theory]
        [InlineData("Opportunity", new[] { "Number", "Name" }, "INVALID_ENTITY_TYPE")]
        [InlineData("Lead", new[] { "Name", "Phone" }, "NUMBER_FIELD_MUST_BE_MAPPED")]
        [InlineData("Contact", new[] { "Number" }, "NAME_FIELD_MUST_BE_MAPPED")]
        public void A_mapped_item_needs_a_contact_type_and_its_Number_and_Name_mapped(string type, string[] targets, string expected)
        {
            var crm = CRMTestUsers.Context(CRMTestUsers.SuperUser());

            var ex = Assert.Throws<NotValidException>(() => crm.MappedItems.Create(new MappedItem { Type = type }, Mappings(targets)));

            Assert.Equal(expected, Message(ex));
        }

        [Fact]
        public void Only_CRM_administrators_may_change_the_mappings()
        {
            // The user holds only the DorlavexCRM setting, which the test treats as access to CRM
            // but not administration.
            var crm = CRMTestUsers.Context(CRMTestUsers.User(settings: new[] { "DorlavexCRM" }));

            Assert.Throws<NotAuthorisedException>(() => crm.MappedItems.Create(new MappedItem { Type = "Account" }, Mappings("Number", "Name")));
            // Even an empty replacement is refused, so the permission check does not depend on
            // there being items to validate.
            Assert.Throws<NotAuthorisedException>(() => crm.MappedItems.ReplaceItemsAndPropertyMappingsForEntity(new Dictionary<MappedItem, List<PropertyMapping>>(), "Account"));
        }
    }
}
