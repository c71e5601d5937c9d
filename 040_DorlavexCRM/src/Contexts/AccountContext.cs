/*
 * Reads and writes accounts as EFContact rows of Type "Account", and runs every permission
 * question through GetGridForUser: the view and edit checks ask the user's grid for one ID and
 * grant access when the total count is above zero. GetGridForUser serves only the current user,
 * merges a restriction filter into the request and passes a permission filter to the grid
 * processor. Create and Update validate before writing, then stamp the audit fields, map the model
 * onto the entity, save it and save the custom field values inside one transaction. SetIsDeleted
 * flags rows as deleted instead of removing them.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    /// <summary>
    /// Data access for accounts, which are stored as EFContact rows whose Type is "Account"; view
    /// and edit rights are decided by whether the user's restricted grid returns the row.
    /// </summary>
    public class AccountContext : CRMEntityContext<Account, EFContact>
    {
        /// <summary>
        /// MapModelToEntity and CreateModelFromEntity use this map, which is case-insensitive, to
        /// pair model and entity properties whose names differ.
        /// </summary>
        public AccountContext(CRMContext crm) : base(crm, () => crm.Entities)
        {
            // An account's Location is stored in the Office column.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { nameof(Account.Location), nameof(EFContact.Office) },
            };
        }

        /// <summary>
        /// The request matches this ID and editable rows only, so a visible account that is not
        /// editable gives a count of 0 and false.
        /// </summary>
        public bool CurrentUserCanEdit(int id)
        {
            var gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsAndIsEditableFilter(id);
            return GetGridForUser(CRM.User.ID, gridRequest).Item2 > 0;
        }

        /// <summary>
        /// Used by GetByID unless the caller bypasses it; a hidden account and a missing one both
        /// end in NotAuthorisedException here, before any load.
        /// </summary>
        internal void AuthoriseGet(int id)
        {
            if (!CurrentUserCanView(id))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// Update and SetIsDeleted call this before they read the entity, so nothing is loaded or
        /// changed for a user who cannot edit.
        /// </summary>
        internal void AuthoriseUpdate(int id)
        {
            if (!CurrentUserCanEdit(id))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// Same as CurrentUserCanEdit without the editability filter, so any account the user's
        /// grid shows passes.
        /// </summary>
        private bool CurrentUserCanView(int id)
        {
            var gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsFilter(id);
            return GetGridForUser(CRM.User.ID, gridRequest).Item2 > 0;
        }

        /// <summary>
        /// Access and validation both run before the transaction opens, so an invalid model throws
        /// NotValidException with nothing written.
        /// </summary>
        public void Create(Account model)
        {
            CRM.AuthoriseAccess();
            Validate(model);

            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                // Audit fields go on the model before mapping so that MapModelToEntity carries
                // them to the entity; a new account is created and modified by the same user.
                model.CreatedByID = CRM.User.ID;
                model.CreatedOn = DateTime.UtcNow;
                model.ModifiedByID = CRM.User.ID;
                model.ModifiedOn = DateTime.UtcNow;

                var entity = new EFContact();
                MapModelToEntity(model, entity);
                // Set after mapping, so it overrides any Type the mapping wrote; this value is
                // what marks the row as an account.
                entity.Type = "Account";

                CRM.Entities.EFContacts.Add(entity);
                // SaveChanges must come before reading entity.ID, since the ID is only known after
                // the insert, and the custom field values are keyed by it.
                CRM.Entities.SaveChanges();
                model.ID = entity.ID;

                CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Account", model.CustomFieldValues);

                // If saving custom field values throws, Commit is never reached and disposing the
                // transaction rolls the insert back.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Each grid row must carry a non-null owner.id, because Field&lt;int&gt; cannot hold a
        /// null.
        /// </summary>
        public IEnumerable<int> GetAccessibleOwnerIDs()
        {
            return GetGridForUser(CRM.User.ID, GridRequestFilterUtilities.NewGridRequestForAccessibleOwnerIDs()).Item1.AsEnumerable()
                .Select(r => r.Field<int>("owner.id"));
        }

        /// <summary>
        /// One page (numbered from 1) of the ID and Name of the accounts the user may edit, by name,
        /// optionally only those whose name contains the search text; with the number of all such
        /// accounts.
        /// </summary>
        public (DataTable, int) GetAllEditableForUser(int userID, string search, int page, int pageSize)
        {
            // Editability is always the first filter; the search filter, if any, is added to the
            // same And group.
            var filters = new List<Filter>
            {
                new Filter { Column = "IsEditable", Type = "Equals", Value1 = true }
            };

            // A null, empty or whitespace-only search adds no name filter, so all editable
            // accounts are paged.
            if (!string.IsNullOrWhiteSpace(search))
            {
                filters.Add(new Filter { Column = "Name", Type = "Like", Value1 = search });
            }

            // Pages count from 1, and a page of 0 or less is treated as 1: page 3 with pageSize 20
            // skips 40 rows, page 0 skips none.
            var gridRequest = new GridRequest
            {
                Columns = new List<string> { "ID", "Name" },
                Filter = new Filter { Grouping = "And", GroupedFilters = filters },
                SortColumn = "Name",
                Skip = (Math.Max(page, 1) - 1) * pageSize,
                Take = pageSize
            };

            return GetGridForUser(userID, gridRequest);
        }

        /// <summary>
        /// Authorisation runs before the load; bypassAuthorisation skips the grid query altogether.
        /// </summary>
        public Account GetByID(int id, bool populateCustomFieldValues = true, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
                AuthoriseGet(id);

            var entity = GetEntityByID(id);
            var model = CreateModelFromEntity(entity);

            if (populateCustomFieldValues)
                CustomisationUtilities.PopulateCustomFieldValues(id, "Account", model, CRM.Entities.EFCustomisations, CRM.SqlConnection);

            return model;
        }

        /// <summary>
        /// The account, not deleted, whose Number is the given one.
        /// </summary>
        public Account GetByNumber(string number)
        {
            // If several undeleted accounts share the number, FirstOrDefault takes one of them in
            // no set order.
            var entity = CRM.Entities.EFContacts.FirstOrDefault(c => c.Type == "Account" && !c.IsDeleted && c.Number == number);

            if (entity == null)
                throw new NotFoundException(typeof(Account), number);

            // Loads again through GetByID, so a found account the user cannot view still throws
            // NotAuthorisedException.
            return GetByID(entity.ID);
        }

        /// <summary>
        /// userID must be the current user's; any other value throws, even for a real user.
        /// </summary>
        public (DataTable, int) GetGridForUser(int userID, GridRequest gridRequest)
        {
            CRM.AuthoriseAccess();

            if (userID != CRM.User.ID)
            {
                throw new NotAuthorisedException("CANNOT_ACCESS_THIS_USERS_ACCOUNTS");
            }

            var gridProcessor = new AccountGridProcessor(CRM.SqlConnection, CRM.LazyOwners);
            // Both filters come from the same user restriction and differ only by the flag: one
            // goes to the processor, the other is merged into the request itself.
            var permissionFilter = GridRequestFilterUtilities.GetUserRestrictionAsAccountFilter(CRM.User, true);
            var restrictionFilter = GridRequestFilterUtilities.GetUserRestrictionAsAccountFilter(CRM.User, false);
            gridRequest = GridRequestFilterUtilities.NewGridRequestFromGridRequestAndRestrictionFilter(gridRequest, restrictionFilter);

            gridProcessor.Process(gridRequest, permissionFilter);

            return (gridProcessor.Result, gridProcessor.TotalCount);
        }

        /// <summary>
        /// ProcessBulkOperation runs the single-ID overload below for each ID.
        /// </summary>
        public void SetIsDeleted(List<int> ids)
        {
            ProcessBulkOperation(SetIsDeleted, ids, nameof(EFContact.Name));
        }

        /// <summary>
        /// A soft delete of the account, its contacts and the activities of both, all stamped with
        /// the same time and user; DeletedContext.Restore brings them back together.
        /// </summary>
        public void SetIsDeleted(int id)
        {
            AuthoriseUpdate(id);

            var entity = GetEntityByID(id);
            var now = DateTime.UtcNow;
            var currentUserID = CRM.User.ID;

            // Covers the account and its direct children only; rows whose parent is a child are
            // not reached.
            foreach (var contact in new[] { entity }.Concat(entity.Children))
            {
                contact.ModifiedByID = currentUserID;
                contact.ModifiedOn = now;
                contact.IsDeleted = true;

                foreach (var activity in contact.Activities)
                {
                    activity.ModifiedByID = currentUserID;
                    activity.ModifiedOn = now;
                    activity.IsDeleted = true;
                }
            }

            // One SaveChanges writes every flag and stamp, so all of them are stored or none.
            CRM.Entities.SaveChanges();
        }

        public void Update(Account model)
        {
            AuthoriseUpdate(model.ID);
            Validate(model);
            var entity = GetEntityByID(model.ID);

            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                // Created fields come from the stored row, so whatever the model carries for them
                // is discarded.
                model.CreatedByID = entity.CreatedByID;
                model.CreatedOn = entity.CreatedOn;
                model.ModifiedByID = CRM.User.ID;
                model.ModifiedOn = DateTime.UtcNow;

                MapModelToEntity(model, entity);
                CRM.Entities.SaveChanges();

                CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Account", model.CustomFieldValues);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Model and custom field messages are gathered first, so one NotValidException reports all
        /// of them; for Create the report carries the ID the model had before insert.
        /// </summary>
        public void Validate(Account model)
        {
            var messages = ValidateModel(model);
            messages.AddRange(CustomisationUtilities.ValidateCustomFieldValues(CRM, "Account", model));

            if (messages.Any())
                throw new NotValidException(new Report("Account", model.ID.ToString(), messages));
        }
    }
}
