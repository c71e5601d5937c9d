using Dorlavex.CRM.Models;
using Dorlavex.CRM.Entities;
using Shared.LegacyContextHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Exceptions;

namespace Dorlavex.CRM.Contexts
{
    /// <summary>
    /// Maps external sync items onto CRM entity types; each item is identified by its SyncItem and
    /// SyncSource pair.
    /// </summary>
    public class MappedItemContext : CRMEntityContext<MappedItem, EFMappedItem>
    {
        #region Constructors
        public MappedItemContext(CRMContext crm) : base(crm, () => crm.Entities) { }
        #endregion Constructors

        #region Create
        /// <summary>
        /// Creates a MappedItem and associated PropertyMappings.
        /// </summary>
        /// <param name="model">The mapped item.</param>
        public MappedItem Create(MappedItem model, IEnumerable<PropertyMapping> propertyMappings, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
            {
                CRM.AuthoriseAdministrator();
            }

            // Validation also runs when authorisation is bypassed, so every stored item has Number
            // and Name mappings.
            Validate(model, propertyMappings);
            model.ModifiedByID = CRM.User.ID;
            model.ModifiedOn = DateTime.UtcNow;

            var entity = new EFMappedItem();
            MapModelToEntity(model, entity);
            CRM.Entities.EFMappedItems.Add(entity);
            CRM.Entities.SaveChanges();
            model.ID = entity.ID;

            return model;
        }
        #endregion Create

        #region Delete
        /// <summary>
        /// Deletes a MappedItem.
        /// </summary>
        /// <param name="id">The mapped item ID.</param>
        public void Delete(int id, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
            {
                CRM.AuthoriseAdministrator();
            }

            var entity = GetEntityByID(id);
            CRM.Entities.EFMappedItems.Remove(entity);
            CRM.Entities.SaveChanges();
        }
        #endregion Delete

        #region Get
        /// <summary>
        /// Returns MappedItems by provided type,
        /// where type must be either Account or Contact.
        /// </summary>
        /// <param name="type">A value of Account or Contact.</param>
        /// <param name="orderBySequence">
        /// A boolean indicating whether or not to order the result by the Sequence field.
        /// </param>
        /// <returns>An IEnumerable of MappedItems.</returns>
        public IEnumerable<MappedItem> GetMappedItems(string type, bool orderBySequence = true)
        {
            // Unlike the other methods here, this query performs no authorisation check.
            var mappedItems = CRM.Entities.EFMappedItems.Where(um => um.Type == type);

            if (orderBySequence)
            {
                mappedItems = mappedItems.OrderBy(e => e.Sequence);
            }

            return CreateModelsFromEntities(mappedItems);
        }
        #endregion Get

        #region ReplaceItemsAndPropertyMappingsForEntity
        /// <summary>
        /// Given a list of account or contact MappedItems and PropertyMappings,
        /// this method synchronises the changes in the database.
        /// </summary>
        /// <param name="itemAndProperties">
        /// The accounts/contacts MappedItems mapped to their PropertyMappings.
        /// </param>
        /// <param name="type">The type to update. Can only be "Account" or "Contact".</param>
        public void ReplaceItemsAndPropertyMappingsForEntity(
            Dictionary<MappedItem, List<PropertyMapping>> itemAndProperties,
            string type)
        {
            CRM.AuthoriseAdministrator();
            // Sequences must be exactly 0..n-1 before anything is written, so an invalid set fails
            // without opening a transaction.
            ValidateSequences(itemAndProperties.Keys.ToList());

            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                var allPropertyMappings = new List<PropertyMapping>();
                // Any existing item of this type not matched by a key in the input stays in this
                // list and is deleted after the loop, so the input replaces the whole set for the
                // type.
                var mappedItems = CRM.Entities.EFMappedItems
                    .Where(i => i.Type == type)
                    .ToList();

                try
                {
                    foreach (var itemAndPropertyCollection in itemAndProperties)
                    {
                        var mappedItem = itemAndPropertyCollection.Key;
                        var propertyMappings = itemAndPropertyCollection.Value;

                        //Look for an existing MappedItem with the same source
                        var existingMappedItem = mappedItems.SingleOrDefault(i =>
                            i.SyncItem == mappedItem.SyncItem
                            && i.SyncSource == mappedItem.SyncSource
                        );

                        if (existingMappedItem == null)
                        {
                            //Create MappedItem
                            mappedItem.ID = Create(mappedItem, propertyMappings, true).ID;
                        }
                        else
                        {
                            //Check previous owner mapping to see if it has changed
                            //and delete the user mapping and create a new one
                            var previousMapping = existingMappedItem
                                .PropertyMappings
                                .FirstOrDefault(pm => pm.TargetProperty == "OwnerID")
                                ?.SyncItemSourceProperty;
                            var newMapping = propertyMappings
                                .FirstOrDefault(pm => pm.TargetProperty == "OwnerID")
                                ?.SyncItemSourceProperty;

                            // User mappings are tied to the old owner source column, so they are
                            // removed when the OwnerID source changes. If no owner was mapped
                            // before, nothing is removed.
                            if (previousMapping != null && previousMapping != newMapping)
                            {
                                CRM.UserMappings.DeleteUserMappingsForItem(existingMappedItem.ID);
                            }

                            mappedItem.ID = existingMappedItem.ID;
                            Update(mappedItem, propertyMappings);
                            // Removing a matched item from the list keeps it from being deleted
                            // below.
                            mappedItems.Remove(existingMappedItem);
                        }

                        //Map PropertyMappings to the Mapped Item
                        foreach (var propertyMapping in propertyMappings)
                        {
                            // New items only get their ID after Create has saved, so the mappings
                            // are linked to their item here, after the create or update.
                            propertyMapping.MappedItemID = mappedItem.ID;
                            allPropertyMappings.Add(propertyMapping);
                        }
                    }

                    //Delete remaining leftover mapped items
                    mappedItems.ForEach(i => Delete(i.ID, true));

                    //Sync PropertyMappings
                    CRM.PropertyMappings.SetPropertyMappingsForEntity(allPropertyMappings, type, true);
                    // The property mapping rows are replaced in one pass after all items exist, so
                    // every MappedItemID they refer to is valid.
                    CRM.Entities.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }
        #endregion ReplaceItemsAndPropertyMappingsForEntity

        #region Update
        /// <summary>
        /// Updates a MappedItem and associated PropertyMappings.
        /// </summary>
        /// <param name="model">The mapped item to update.</param>
        /// <param name="propertyMappings">The property mappings to update.</param>
        public void Update(MappedItem model, IEnumerable<PropertyMapping> propertyMappings)
        {
            CRM.AuthoriseAdministrator();
            Validate(model, propertyMappings);

            var entity = GetEntityByID(model.ID);

            model.ModifiedByID = CRM.User.ID;
            model.ModifiedOn = DateTime.UtcNow;

            MapModelToEntity(model, entity);
            CRM.Entities.SaveChanges();
        }
        #endregion Update

        #region Validation

        /// <summary>
        /// Validates a MappedItem.
        /// </summary>
        /// <param name="mappedItem">The MappedItem to validate.</param>
        /// <param name="propertyMappings">The PropertyMappings to validate.</param>
        private void Validate(MappedItem mappedItem, IEnumerable<PropertyMapping> propertyMappings)
        {
            // "Lead" is accepted here as well as Account and Contact.
            string[] validTypes = { "Account", "Contact", "Lead" };

            if (!validTypes.Contains(mappedItem.Type))
            {
                throw new NotValidException(nameof(MappedItem), nameof(MappedItem), "INVALID_ENTITY_TYPE");
            }

            if (!propertyMappings.Any(i => i.TargetProperty == "Number"))
            {
                throw new NotValidException(nameof(MappedItem), nameof(MappedItem), "NUMBER_FIELD_MUST_BE_MAPPED");
            }

            if (!propertyMappings.Any(i => i.TargetProperty == "Name"))
            {
                throw new NotValidException(nameof(MappedItem), nameof(MappedItem), "NAME_FIELD_MUST_BE_MAPPED");
            }
        }

        /// <summary>
        /// Validates the sequences of a list of MappedItems.
        /// </summary>
        /// <param name="mappedItems">The MappedItems to validate.</param>
        private void ValidateSequences(List<MappedItem> mappedItems)
        {
            // Sorted sequences must equal their indexes: 0,1,2 passes, while 0,2,3 or 0,0,1 fail.
            // An empty list passes.
            mappedItems = mappedItems.OrderBy(i => i.Sequence).ToList();

            if (mappedItems.Select((item, index) => item.Sequence == index).Contains(false))
            {
                throw new NotValidException(nameof(MappedItem), nameof(MappedItem), "ITEM_SEQUENCE_ORDERING_IS_INVALID");
            }
        }

        #endregion
    }
}
