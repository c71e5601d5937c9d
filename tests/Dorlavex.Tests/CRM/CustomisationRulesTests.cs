/*
 * Checks the validation of custom tables and fields and how entered values are turned into column
 * values. Validate compares a new model against the stored entity and throws NotValidException
 * carrying every broken rule at once. CreateCustomTableRow must check required fields before using
 * its context, and GetDBFriendlyCustomFieldValue converts by field type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.CRM.Contexts;
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.CRM
{
    /// <summary>
    /// Custom tables (customisations) and their custom fields: what may change once created, and
    /// how entered values are checked and stored.
    /// </summary>
    public class CustomisationRulesTests
    {
        /// <summary>
        /// Flattens every report's messages into "Property:Value" text such as "Name:MAX_LENGTH:50"
        /// so whole sets of failures can be compared.
        /// </summary>
        private static IEnumerable<string> Messages(NotValidException ex) => ex.Reports.SelectMany(r => r.Messages).Select(m => $"{m.Property}:{m.Value}");

        [Fact]
        public void A_customisations_entity_and_type_cannot_change_and_its_name_is_required_and_short()
        {
            var existing = new EFCustomisation { RelatedEntity = "Account", Type = "SingleRow" };
            // A 51-character name is one over the 50 limit, and both the related entity and the
            // type differ from the stored ones.
            var changed = new Customisation { Name = new string('n', 51), RelatedEntity = "Lead", Type = "TableOfRows" };

            var ex = Assert.Throws<NotValidException>(() => CustomisationContext.Validate(changed, existing));

            // Both the changed related entity and the changed type are reported under the Type
            // property, hence two identical entries; the sort makes the order irrelevant.
            Assert.Equal(new[] { "Name:MAX_LENGTH:50", "Type:CANNOT_CHANGE_THIS_VALUE", "Type:CANNOT_CHANGE_THIS_VALUE" }, Messages(ex).OrderBy(m => m));
            // The same entity and type with a valid name must pass without throwing.
            CustomisationContext.Validate(new Customisation { Name = "Extra", RelatedEntity = "Account", Type = "SingleRow" }, existing);
        }

        [Fact]
        public void A_custom_fields_type_and_table_are_fixed_once_it_has_a_column()
        {
            var existing = new EFCustomField { Type = "Integer", CustomisationID = 4 };

            var ex = Assert.Throws<NotValidException>(() => CustomFieldContext.Validate(new CustomField { Type = "Text", CustomisationID = 5 }, existing));

            Assert.Equal(new[] { "CustomisationID:CANNOT_CHANGE_THIS_VALUE", "Type:CANNOT_CHANGE_THIS_VALUE" }, Messages(ex).OrderBy(m => m));
            // Renaming is allowed as long as the type and the owning customisation stay the same.
            CustomFieldContext.Validate(new CustomField { Type = "Integer", CustomisationID = 4, Name = "Renamed" }, existing);
        }

        [Fact]
        public void Required_custom_fields_must_be_given_before_a_row_is_written()
        {
            var customisation = new EFCustomisation { Name = "Extra", TableName = "Custom_1", RelatedIDColumn = "RelatedIdentityID" };
            customisation.CustomFields.Add(new EFCustomField { ID = 11, IsRequired = true, ColumnName = "Field_11", Type = "Text" });
            customisation.CustomFields.Add(new EFCustomField { ID = 12, IsRequired = true, ColumnName = "Field_12", Type = "Text" });
            customisation.CustomFields.Add(new EFCustomField { ID = 13, IsRequired = false, ColumnName = "Field_13", Type = "Text" });
            // Field 11 has no entry and field 12 only a blank string, so both count as missing;
            // field 13's empty list is fine because it is optional.
            var values = new Dictionary<int, IList<object>> { { 12, new List<object> { " " } }, { 13, new List<object>() } };

            // No CRM context: the check must throw before anything is written.
            var ex = Assert.Throws<NotValidException>(() => CustomisationUtilities.CreateCustomTableRow(null, customisation, 1, values));

            // No sorting here, so the missing fields must be reported by ID in the order the
            // fields were added.
            Assert.Equal(new[] { "11:REQUIRED_PROPERTY", "12:REQUIRED_PROPERTY" }, Messages(ex));
        }

        [Theory]
        [InlineData("Integer", "42", 42)]
        [InlineData("Integer", "forty-two", 0)]
        [InlineData("Text", "forty-two", "forty-two")]
        [InlineData("Date", "2024-02-29", "2024-02-29")]
        public void Custom_field_values_are_stored_in_the_form_of_their_column(string type, object value, object stored)
        {
            Assert.Equal(stored, CustomisationUtilities.GetDBFriendlyCustomFieldValue(new EFCustomField { Type = type }, value));
        }

        [Theory]
        [InlineData("Text", null)]
        [InlineData("DateTime", "")]
        public void Empty_custom_field_values_are_stored_as_null(string type, object value)
        {
            // Null text and an empty date-time string both become DBNull.
            Assert.Equal(DBNull.Value, CustomisationUtilities.GetDBFriendlyCustomFieldValue(new EFCustomField { Type = type }, value));
            // A Date field given DateTime.MinValue is also stored as DBNull rather than as that
            // date.
            Assert.Equal(DBNull.Value, CustomisationUtilities.GetDBFriendlyCustomFieldValue(new EFCustomField { Type = "Date" }, DateTime.MinValue));
        }
    }
}
