/*
 * Manages leads, which are stored as contact entities with Type "Lead": it creates, reads,
 * updates, soft-deletes and converts them for the current user. Access checks run a grid query
 * through GetGridForUser and treat a nonzero row count as permission to view or edit. Writes stamp
 * the current user and UTC time, and Create and Update save core fields and custom field values
 * inside one transaction.
 */
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Shared.Helpers;
using Shared.Exceptions;
using Shared.LegacyContextHelpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    public class LeadContext : CRMEntityContext<Lead, EFContact>
    {
        #region Constructors
        public LeadContext(CRMContext crm) : base(crm, () => crm.Entities) { }
        #endregion Constructors

        #region Convert
        /// <summary>
        /// Runs the current user's lead grid with an ID-equals filter plus an editable filter, so
        /// the lead counts as editable only if a row survives both filters and the user's
        /// restrictions.
        /// </summary>
        public bool CurrentUserCanEdit(int id)
        {
            var gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsAndIsEditableFilter(id);
            var (_, totalRows) = GetGridForUser(CRM.User.ID, gridRequest);
            
            return totalRows > 0;
        }

        /// <summary>
        /// Throws NotAuthorisedException when the current user's grid does not include the lead and
        /// returns silently otherwise.
        /// </summary>
        internal void AuthoriseGet(int id)
        {
            if (!CurrentUserCanView(id))
            {
                throw new NotAuthorisedException();
            }
        }

        internal void AuthoriseUpdate(int id)
        {
            if (!CurrentUserCanEdit(id))
            {
                throw new NotAuthorisedException();
            }
        }

        private bool CurrentUserCanView(int id)
        {
            // Only the ID filter is applied, so this passes for any lead the user's permission and
            // restriction filters let through, whether or not it is editable.
            var gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsFilter(id);
            var (_, totalRows) = GetGridForUser(CRM.User.ID, gridRequest);

            return totalRows > 0;
        }

        /// <summary>
        /// Turns a lead into a contact under the given account by rewriting its Type and ParentID
        /// in place, so the record keeps its ID; no validation, transaction or custom field
        /// handling is involved.
        /// </summary>
        public void Convert(int leadID, int accountID)
        {
            //Update Entity
            AuthoriseUpdate(leadID);
            var lead = GetEntityByID(leadID);
            lead.ModifiedByID = CRM.User.ID;
            lead.ModifiedOn = DateTime.UtcNow;
            lead.Type = "Contact";
            lead.ParentID = accountID;
            CRM.Entities.SaveChanges();
        }
        #endregion

        #region Create
        public void Create(Lead model)
        {
            CRM.AuthoriseAccess();
            Validate(model);

            // The inserts and the custom field save share this transaction, so if anything throws
            // before Commit, disposing the transaction rolls the insert back.
            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                model.CreatedByID = CRM.User.ID;
                model.CreatedOn = DateTime.UtcNow;
                model.ModifiedByID = CRM.User.ID;
                model.ModifiedOn = DateTime.UtcNow;

                var entity = new EFContact();

                MapModelToEntity(model, entity);
                // Set after mapping so the stored Type is "Lead" whatever the mapping writes.
                entity.Type = "Lead";

                CRM.Entities.EFContacts.Add(entity);
                CRM.Entities.SaveChanges();
                // The database-generated ID exists only after this first SaveChanges, and the
                // custom field values are keyed by it.
                model.ID = entity.ID;

                CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Lead", model.CustomFieldValues);
                transaction.Commit();
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns all accessible owners' IDs for the current user.
        /// </summary>
        /// <returns>An IEnumerable of accessible owner IDs.</returns>
        public IEnumerable<int> GetAccessibleOwnerIDs()
        {
            var request = GridRequestFilterUtilities.NewGridRequestForAccessibleOwnerIDs();
            var (result, _) = GetGridForUser(CRM.User.ID, request);

            // Each grid row yields its owner.id column, and the projection is lazy, reading the
            // DataTable only when enumerated.
            return result.AsEnumerable().Select(r => r.Field<int>("owner.id"));
        }

        /// <summary>
        /// Returns a particular lead.
        /// </summary>
        /// <param name="id">The lead id.</param>
        /// <param name="populateCustomFieldValues">Whether to populate custom fields on the lead.</param>
        /// <param name="bypassAuthorisation">Whether authorisation is bypassed.</param>
        public Lead GetByID(int id, bool populateCustomFieldValues = true, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
            {
                AuthoriseGet(id);
            }

            var entity = GetEntityByID(id);
            var model = CreateModelFromEntity(entity);

            if (populateCustomFieldValues)
            {
                CustomisationUtilities.PopulateCustomFieldValues(id, "Lead", model, CRM.Entities.EFCustomisations, CRM.SqlConnection);
            }

            return model;
        }

        /// <summary>
        /// Returns grid for a particular user.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="gridRequest">The grid request.</param>
        /// <returns>The resulting grid.</returns>
        public (DataTable, int) GetGridForUser(int userID, GridRequest gridRequest)
        {
            CRM.AuthoriseAccess();
            if (userID != CRM.User.ID)
            {
                throw new NotAuthorisedException("CANNOT_ACCESS_THIS_USERS_LEADS");
            }

            var gridProcessor = new LeadGridProcessor(CRM.SqlConnection, CRM.LazyOwners);
            // The same helper builds two filters: the true variant goes to the processor as the
            // permission filter, while the false variant is merged into the request itself.
            var permissionFilter = GridRequestFilterUtilities.GetUserRestrictionAsLeadFilter(CRM.User, true);
            var restrictionFilter = GridRequestFilterUtilities.GetUserRestrictionAsLeadFilter(CRM.User, false);
            gridRequest = GridRequestFilterUtilities.NewGridRequestFromGridRequestAndRestrictionFilter(gridRequest, restrictionFilter);

            gridProcessor.Process(gridRequest, permissionFilter);

            // Result holds the rows and TotalCount the match count, and the authorisation checks
            // use only whether that count is above zero.
            return (gridProcessor.Result, gridProcessor.TotalCount);
        }
        #endregion Get

        #region IsDeleted
        /// <summary>
        /// Updates a lead IsDeleted. This also sets all associated activities to deleted.
        /// </summary>
        /// <param name="id">The lead id.</param>
        public void SetIsDeleted(int id)
        {
            AuthoriseUpdate(id);
            var entity = GetEntityByID(id);

            // One timestamp and user ID are reused so the lead and all its activities carry
            // identical modification stamps.
            var timestamp = DateTime.UtcNow;
            var adminID = CRM.User.ID;
            entity.ModifiedByID = adminID;
            entity.ModifiedOn = timestamp;
            entity.IsDeleted = true;

            //Set this lead's activities to deleted
            foreach (var activity in entity.Activities)
            {
                activity.ModifiedByID = adminID;
                activity.ModifiedOn = timestamp;
                activity.IsDeleted = true;
            }

            CRM.Entities.SaveChanges();
        }

        public void SetIsDeleted(List<int> ids)
        {
            ProcessBulkOperation(
                SetIsDeleted,
                ids,
                nameof(EFContact.Name));
        }
        #endregion IsDeleted

        #region Update
        public void Update(Lead model)
        {
            AuthoriseUpdate(model.ID);
            Validate(model);

            // The stored entity is loaded before the transaction opens so its creation stamps can
            // be copied onto the model.
            var entity = GetEntityByID(model.ID);

            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                // Creation fields come from the stored entity, so MapModelToEntity cannot
                // overwrite them with whatever the caller put on the model.
                model.CreatedByID = entity.CreatedByID;
                model.CreatedOn = entity.CreatedOn;
                model.ModifiedByID = CRM.User.ID;
                model.ModifiedOn = DateTime.UtcNow;

                MapModelToEntity(model, entity);
                CRM.Entities.SaveChanges();

                CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Lead", model.CustomFieldValues);

                transaction.Commit();
            }
        }
        #endregion Update

        #region Validation

        /// <summary>
        /// Validates a Lead.
        /// </summary>
        /// <param name="model">The Lead to validate.</param>
        public void Validate(Lead model)
        {
            // Model and custom field messages are gathered together so that one NotValidException
            // reports every problem, and with no messages the method returns normally.
            var messages = ValidateModel(model);
            messages.AddRange(CustomisationUtilities.ValidateCustomFieldValues(CRM, "Lead", model));

            if (messages.Any())
            {
                throw new NotValidException(new Report("Lead", model.ID.ToString(), messages));
            }
        }
        #endregion Validation
    }
}
