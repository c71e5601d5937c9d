using Dorlavex.CRM.Models;
using Dorlavex.CRM.Entities;
using System.Collections.Generic;
using System.Linq;
using Shared.Validation;
using Shared.Exceptions;

namespace Dorlavex.CRM.Contexts
{
    /// <summary>
    /// Stores how source properties of mapped items map onto entity fields or custom fields.
    /// </summary>
    public class PropertyMappingContext : CRMEntityContext<PropertyMapping, EFPropertyMapping>
    {
        #region Constructors
        public PropertyMappingContext(CRMContext crm) : base(crm, () => crm.Entities) { }
        #endregion Constructors

        #region Get
        /// <summary>
        /// Returns the PropertyMappings for the Owner field (OwnerID) by type.
        /// </summary>
        /// <param name="type">The type to return for.</param>
        /// <returns>An IEnumerable of the PropertyMappings for type.</returns>
        public IEnumerable<PropertyMapping> GetOwnerMappings(string type)
        {
            // This method does no authorisation check, unlike GetPropertyMappings.
            var targetProperty = "OwnerID";
            var propertyMappings = CRM.Entities.EFPropertyMappings
                .Where(pm => pm.MappedItem.Type == type && pm.TargetProperty == targetProperty);

            return CreateModelsFromEntities(propertyMappings);
        }

        /// <summary>
        /// Returns the PropertyMappings for the provided type.
        /// </summary>
        /// <param name="type">The type to return for. Must be Account, Contact or Lead.</param>
        /// <returns>An IEnumerable of PropertyMappings.</returns>
        public IEnumerable<PropertyMapping> GetPropertyMappings(string type)
        {
            CRM.AuthoriseAdministrator();
            var propertyMappings = CRM.Entities.EFPropertyMappings
                .Where(m => m.MappedItem.Type == type);

            return CreateModelsFromEntities(propertyMappings);
        }

        #endregion Get

        #region SetPropertyMappingsForEntity
        /// <summary>
        /// Sets a collection of PropertyMappings.
        /// </summary>
        /// <param name="propertyMappings">The PropertyMappings to set.</param>
        /// <param name="type">The type to set the property mappings for. Must be "Account" or "Contact".</param>
        public void SetPropertyMappingsForEntity(IEnumerable<PropertyMapping> propertyMappings, string type, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
            {
                CRM.AuthoriseAdministrator();
            }

            Validate(propertyMappings);

            // Deferred query: it is run once by Any and once more by ToList when the ID list for
            // the delete is built.
            var mappedItemIDs = CRM.Entities.EFMappedItems
                .Where(i => i.Type == type)
                .Select(i => i.ID);

            // Skipped when no items of the type exist, since IN () would be invalid SQL.
            if (mappedItemIDs.Any())
            {
                //NOTE: This is a bit raw but EF's "RemoveRange" and "AddRange" were extremely slow, so we went with this.
                CRM.Entities.Database.ExecuteSqlCommand(
                    $@"DELETE FROM [dbo].[PropertyMapping]
                    WHERE [MappedItemID] IN ({string.Join(", ", mappedItemIDs.ToList())})"
               );
            }

            CRM.Entities.EFPropertyMappings.AddRange(CreateEntitiesFromModels(propertyMappings));
            CRM.Entities.SaveChanges();
        }
        #endregion SetPropertyMappingsForEntity

        #region Validation

        /// <summary>
        /// Carries out various business logic validation to PropertyMappings.
        /// </summary>
        /// <param name="propertyMappings">The PropertyMappings to validate.</param>
        private void Validate(IEnumerable<PropertyMapping> propertyMappings)
        {
            //Skip all validation if there are no PropertyMappings being saved.
            if (!propertyMappings.Any())
            {
                return;
            }

            var messages = new List<Message>();

            //Business logic validation ensures each target property is only mapped once per MappedItem.
            foreach (var group in propertyMappings.GroupBy(p => p.MappedItemID))
            {
                var duplicateTargetPropertyGroups = group
                    .Where(i => !string.IsNullOrEmpty(i.TargetProperty))
                    .GroupBy(i => i.TargetProperty)
                    .Where(g => g.Count() > 1);

                var distinctTargetPropertiesMapped = duplicateTargetPropertyGroups
                    .Select(g => g.Key);

                foreach (var targetProperty in distinctTargetPropertiesMapped)
                {
                    //look up mapped item name for the error message
                    var mappedAccount = CRM.Entities.EFMappedItems.Find(group.Key);
                    var mappedItem = mappedAccount.SyncItem;

                    messages.Add(new Message($"TARGET_PROPERTY_MAPPED_MORE_THAN_ONCE:{targetProperty}:{mappedItem}"));
                }
            }

            //Business logic validation ensures a property mapping can't map to both a custom field and a target property.
            foreach (var placeholder in propertyMappings)
            {
                // Exactly one of CustomFieldID and TargetProperty must be set; having both or
                // neither gives an error.
                if (placeholder.CustomFieldID.HasValue == !string.IsNullOrEmpty(placeholder.TargetProperty))
                {
                    //look up mapped item name for the error message
                    var mappedItem = CRM.Entities.EFMappedItems.Find(placeholder.MappedItemID);
                    messages.Add(new Message($"INVALID_CUSTOM_AND_TARGET_PROPERTY_VALUES:{placeholder.SyncItemSourceProperty}:{mappedItem?.SyncItem}"));
                }
            }

            if (messages.Any())
            {
                // All messages are collected first so one exception reports every invalid mapping.
                throw new NotValidException(new Report(nameof(PropertyMapping), nameof(PropertyMapping), messages));
            }
        }

        #endregion Validation
    }
}
