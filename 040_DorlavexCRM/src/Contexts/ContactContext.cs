/*
 * Contact operations for the CRM, where view and edit rights are decided per record by running a
 * filtered grid query as the current user. GetGridForUser is the core of this: it refuses any user
 * other than the current one, applies the user's restriction filters and runs the contact grid
 * processor over the SQL connection. The view and edit checks pass when that query reports at
 * least one row for the ID. Create and Update validate, stamp audit fields, map and save, then
 * save custom fields in the same transaction. Deletion only flags the contact and its activities
 * as IsDeleted.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Helpers.GridProcessors;
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Models.Metadata;
using Dorlavex.Identity;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using Filter = Shared.Helpers.Filter;

namespace Dorlavex.CRM.Contexts
{
	public class ContactContext : CRMEntityContext<Contact, EFContact>
	{
		public ContactContext(CRMContext crm) :
			base(crm, () => crm.Entities)
		{
			// Tells the base mapping that the model's AccountID corresponds to the entity's
			// ParentID, matched ignoring case; MapEntityToModel below sets AccountID from ParentID
			// by hand.
			ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{ nameof(Contact.AccountID), nameof(EFContact.ParentID) },
			};
		}

		public bool CurrentUserCanEdit(int id)
		{
			// The grid is filtered to this ID and to editable rows; a TotalCount above zero means
			// the current user may edit the contact.
			GridRequest gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsAndIsEditableFilter(id);
			return GetGridForUser(CRM.User.ID, gridRequest).Item2 > 0;
		}

		internal void AuthoriseGet(int id)
		{
			if (!CurrentUserCanView(id))
			{
				throw new Shared.Exceptions.NotAuthorisedException();
			}
		}

		internal void AuthoriseUpdate(int id)
		{
			if (!CurrentUserCanEdit(id))
			{
				throw new Shared.Exceptions.NotAuthorisedException();
			}
		}

		private void AuthoriseCreate(Contact model)
		{
			// The new contact has no ID to check yet, so creation is allowed only when the user
			// may update the record named by model.AccountID.
			CRM.EFContactHelper.AuthoriseUpdate(model.AccountID);
		}

		private bool CurrentUserCanView(int id)
		{
			GridRequest gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsFilter(id);
			return GetGridForUser(CRM.User.ID, gridRequest).Item2 > 0;
		}

		public void Create(Contact model)
		{
			AuthoriseCreate(model);
			Validate(model);

			using (var transaction = CRM.Entities.Database.BeginTransaction())
			{
				model.CreatedByID = CRM.User.ID;
				model.CreatedOn = DateTime.UtcNow;
				model.ModifiedByID = CRM.User.ID;
				model.ModifiedOn = DateTime.UtcNow;

				var entity = new EFContact();
				MapModelToEntity(model, entity);
				// Set after mapping, so any Type value coming from the model is replaced with
				// "Contact".
				entity.Type = "Contact";

				CRM.Entities.EFContacts.Add(entity);
				CRM.Entities.SaveChanges();
				model.ID = entity.ID;

				CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Contact", model.CustomFieldValues);

				transaction.Commit();
			}
		}

		public IEnumerable<int> GetAccessibleOwnerIDs()
		{
			// Runs the grid as the current user, so only owners of contacts that user can see are
			// returned, read from the "owner.id" column.
			return GetGridForUser(CRM.User.ID, GridRequestFilterUtilities.NewGridRequestForAccessibleOwnerIDs()).Item1.AsEnumerable()
				.Select(r => r.Field<int>("owner.id"));
		}

		/// <summary>
		/// Builds one list of possible attendees from the CRM owners plus the contacts, accounts
		/// and leads the current user can see, each tagged with its kind. Owners get global user
		/// IDs; the others keep their numeric ID as a string.
		/// </summary>
		public PageResponse<PotentialAttendee> GetBaseContactsMetadataForPotentialAttendees(PageRequest pageRequest, IGlobalIdentifierLookup globalIdentifierLookup, string search = null)
		{
			// The same two-column request is reused for the contact, account and lead grids, so
			// each yields rows with just "ID" and "Name".
			var gridRequest = new GridRequest
			{
				Columns = new List<string>() { "ID", "Name" },
			};

			var user = CRM.Owners
				.Select(o => new PotentialAttendee(globalIdentifierLookup.ToGlobalId<UserId>(o.ID), o.Name, "User"));

			var contacts = GetGridForUser(CRM.User.ID, gridRequest).Item1.AsEnumerable()
				.Select(o => new PotentialAttendee(o.Field<int>("ID").ToString(), o.Field<string>("Name"), "Contact"));

			var accounts = CRM.Accounts.GetGridForUser(CRM.User.ID, gridRequest).Item1.AsEnumerable()
				.Select(o => new PotentialAttendee(o.Field<int>("ID").ToString(), o.Field<string>("Name"), "Account"));

			var leads = CRM.Leads.GetGridForUser(CRM.User.ID, gridRequest).Item1.AsEnumerable()
				.Select(o => new PotentialAttendee(o.Field<int>("ID").ToString(), o.Field<string>("Name"), "Lead"));

			// Union removes entries that PotentialAttendee's equality treats as the same; owners
			// come last in the combined sequence.
			IEnumerable<PotentialAttendee> attendees = contacts.Union(accounts).Union(leads).Union(user);

			if (!string.IsNullOrWhiteSpace(search))
				attendees = attendees.ToList().Where(c => c.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase)).AsQueryable();

			// The count is taken before paging, so with 230 matches and a page of 20 the response
			// still reports 230.
			var count = attendees.Count();
			attendees = attendees.AsQueryable().ApplyPageRequest(pageRequest);

			return new PageResponse<PotentialAttendee>(attendees, count);
		}

		public Contact GetByID(int id, bool populateCustomFieldValues = true, bool bypassAuthorisation = false)
		{
			// With bypassAuthorisation set, this method performs no access check at all before
			// loading the entity.
			if (!bypassAuthorisation)
				AuthoriseGet(id);

			var entity = GetEntityByID(id);
			var model = CreateModelFromEntity(entity);

			if (populateCustomFieldValues)
				CustomisationUtilities.PopulateCustomFieldValues(id, "Contact", model, CRM.Entities.EFCustomisations, CRM.SqlConnection);

			return model;
		}

		public (DataTable, int) GetGridForUser(int userID, GridRequest gridRequest)
		{
			CRM.AuthoriseAccess();

			// Only the current user's own grid may be fetched; any other userID throws even when
			// general access passed.
			if (userID != CRM.User.ID)
			{
				throw new NotAuthorisedException("CANNOT_ACCESS_THIS_USERS_CONTACTS");
			}

			var gridProcessor = new ContactGridProcessor(CRM.SqlConnection, CRM.LazyOwners);
			// Two restriction filters are built from the same user, differing only in the boolean
			// flag: one is passed to the processor directly, the other is merged into a copy of
			// the grid request.
			Filter filter = GridRequestFilterUtilities.GetUserRestrictionAsContactFilter(CRM.User, true);
			Filter restrictionFilter = GridRequestFilterUtilities.GetUserRestrictionAsContactFilter(CRM.User, false);
			gridRequest = GridRequestFilterUtilities.NewGridRequestFromGridRequestAndRestrictionFilter(gridRequest, restrictionFilter);
			gridProcessor.Process(gridRequest, filter);

			return (gridProcessor.Result, gridProcessor.TotalCount);
		}

		public void SetIsDeleted(List<int> ids)
		{
			ProcessBulkOperation(SetIsDeleted, ids, nameof(EFContact.Name));
		}

		public void SetIsDeleted(int id)
		{
			AuthoriseUpdate(id);

			var entityToUpdate = GetEntityByID(id);
			// The contact and all its activities get the same timestamp and modifier.
			var now = DateTime.UtcNow;
			var currentUserID = CRM.User.ID;
			entityToUpdate.ModifiedByID = currentUserID;
			entityToUpdate.ModifiedOn = now;
			entityToUpdate.IsDeleted = true;

			// Delete Contact's Activities.
			foreach (EFActivity activity in entityToUpdate.Activities)
			{
				activity.ModifiedByID = currentUserID;
				activity.ModifiedOn = now;
				activity.IsDeleted = true;
			}

			// One SaveChanges writes the contact and its activities together.
			CRM.Entities.SaveChanges();
		}

		public void SetIsPrimary(int id)
		{
			AuthoriseUpdate(id);
			var entityToUpdate = GetEntityByID(id); // Entity to update.

			// Set other contacts to not be primary.
			var now = DateTime.UtcNow;
			var currentUserID = CRM.User.ID;
			// Every other child of the same parent that is marked primary is cleared first. For
			// example, with children 5 (primary) and 7, SetIsPrimary(7) clears 5 and then sets 7.
			foreach (var entity in entityToUpdate.Parent.Children.Where(c => c.ID != id && c.IsPrimary))
			{
				entity.IsPrimary = false;
				entity.ModifiedByID = currentUserID;
				entity.ModifiedOn = now;
			}

			entityToUpdate.IsPrimary = true;
			entityToUpdate.ModifiedByID = currentUserID;
			entityToUpdate.ModifiedOn = now;

			// All the flag changes are saved in one SaveChanges call.
			CRM.Entities.SaveChanges();
		}

		public void Update(Contact model)
		{
			AuthoriseUpdate(model.ID);
			Validate(model);
			// The stored entity is loaded before the transaction so its original creator and
			// creation time are kept when the model is mapped back onto it.
			var entity = GetEntityByID(model.ID);

			using (var transaction = CRM.Entities.Database.BeginTransaction())
			{
				model.CreatedByID = entity.CreatedByID;
				model.CreatedOn = entity.CreatedOn;
				model.ModifiedByID = CRM.User.ID;
				model.ModifiedOn = DateTime.UtcNow;

				MapModelToEntity(model, entity);
				CRM.Entities.SaveChanges();

				CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Contact", model.CustomFieldValues);
				transaction.Commit();
			}
		}

		protected override void MapEntityToModel(EFContact entity, Contact model)
		{
			base.MapEntityToModel(entity, model);
			// A contact with no ParentID gets AccountID 0.
			model.AccountID = entity.ParentID ?? 0;
		}

		public void Validate(Contact model)
		{
			// Merges model and custom field validation messages and throws once if there are any.
			var results = ValidateModel(model);
			results.AddRange(CustomisationUtilities.ValidateCustomFieldValues(
				CRM,
				"Contact",
				model));

			if (results.Any())
				throw new Shared.Exceptions.NotValidException(new Shared.Validation.Report("Contact", model.ID.ToString(), results));
		}
	}
}
