/*
 * Manages CRM activities: permission checks, creation, update, soft delete and lookups. View and
 * edit rights are decided by running a one-ID grid request through GetGridForUser, where finding
 * at least one row means the user has access. GetGridForUser merges the user's standard
 * restriction filter into the request and passes a manager-access filter to ActivityGridProcessor
 * separately. Create and Update validate, stamp audit fields and derive Date from the activity
 * type, then save the entity and its custom field values inside one transaction. The attachment
 * and attendee contexts call the internal AuthoriseGet and AuthoriseUpdate to guard their own
 * operations.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Helpers.GridProcessors;
using Dorlavex.CRM.Models;
using Dorlavex.CRM.Models.Metadata;
using Shared.Enums;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.LegacyContextHelpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    public class ActivityContext : CRMEntityContext<Activity, EFActivity>
    {
        public ActivityContext(CRMContext crm) : base(crm, () => crm.Entities) { }

        /// <summary>
        /// The grid is filtered to this ID and to editable rows, so an activity that is missing,
        /// hidden or not editable gives a count of zero and so false.
        /// </summary>
        public bool CurrentUserCanEdit(int id)
        {
            var gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsAndIsEditableFilter(id);
            var countResult = GetGridForUser(CRM.User.ID, gridRequest);
            return countResult.Item2 > 0; // 0 = data table, 1 = total count
        }

        /// <summary>
        /// Every row needs a non-null integer ID column, because Field&lt;int&gt; cannot return
        /// null. The IDs are used inside the EF query as a membership test, and IDs with no
        /// activity are simply absent from the output.
        /// </summary>
        public IEnumerable<Activity> GetActivityModelListFromDataTable(DataTable dataTable)
        {
            var ids = dataTable.AsEnumerable().Select(r => r.Field<int>("ID"));
            var activities = CRM.Entities.EFActivities.Where(ab => ids.Contains(ab.ID));
            return CreateModelsFromEntities(activities);
        }


        internal void AuthoriseGet(int id)
        {
            if (!CurrentUserCanView(id))
                throw new NotAuthorisedException();
        }

        internal void AuthoriseUpdate(int id)
        {
            if (!CurrentUserCanEdit(id))
                throw new NotAuthorisedException();
        }

        /// <summary>
        /// This runs before Create replaces an OwnerID of 0 with the current user, so for a
        /// parentless activity the owner test sees the value the caller sent. An activity under a
        /// parent contact needs edit rights on that contact instead.
        /// </summary>
        private void AuthoriseCreate(Activity model)
        {
            if (!model.ParentID.HasValue)
            {
                if (CRM.User.ID != model.OwnerID)
                    throw new NotAuthorisedException();
            }
            else
            {
                CRM.EFContactHelper.AuthoriseUpdate(model.ParentID.Value);
            }
        }

        /// <summary>
        /// This check is the same as CurrentUserCanEdit but without the editable filter, so any row
        /// visible under the user's restrictions counts.
        /// </summary>
        private bool CurrentUserCanView(int id)
        {
            var gridRequest = GridRequestFilterUtilities.NewGridRequestWithIDEqualsFilter(id);
            var countResult = GetGridForUser(CRM.User.ID, gridRequest);
            return countResult.Item2 > 0; // 0 = data table, 1 = total count
        }


        /// <summary>
        /// Authorisation and validation run before the transaction opens. The activity is saved
        /// first so that its generated ID exists for the custom field rows. If saving custom fields
        /// throws, the transaction is disposed without Commit and the activity insert is rolled
        /// back.
        /// </summary>
        public void Create(Activity model)
        {
            AuthoriseCreate(model);
            Validate(model);

            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                model.CreatedByID = CRM.User.ID;
                model.CreatedOn = DateTime.UtcNow;
                model.ModifiedByID = CRM.User.ID;
                model.ModifiedOn = DateTime.UtcNow;

                SetActivityDate(model);

                if (model.OwnerID == 0)
                {
                    model.OwnerID = CRM.User.ID;
                }

                var efActivity = new EFActivity();
                MapModelToEntity(model, efActivity);
                CRM.Entities.EFActivities.Add(efActivity);
                CRM.Entities.SaveChanges();
                model.ID = efActivity.ID;

                CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Activity", model.CustomFieldValues);

                transaction.Commit();
            }
        }

        /// <summary>
        /// The owner IDs are read from the owner.id column of a grid built for this purpose, so
        /// they reflect what the current user's restrictions let it see. The DataTable is
        /// enumerated lazily.
        /// </summary>
        public IEnumerable<int> GetAccessibleOwnerIDs()
        {
            var gridRequest = GridRequestFilterUtilities.NewGridRequestForAccessibleOwnerIDs();
            var dt = GetGridForUser(CRM.User.ID, gridRequest).Item1;
            return dt.AsEnumerable().Select(r => r.Field<int>("owner.id"));
        }

        /// <summary>
        /// Setting bypassAuthorisation skips the view check entirely, so callers that set it are
        /// responsible for access. Custom field values are loaded by a separate lookup, which
        /// callers can skip.
        /// </summary>
        public Activity GetByID(int id, bool populateCustomFieldValues = true, bool bypassAuthorisation = false)
        {
            if (!bypassAuthorisation)
                AuthoriseGet(id);

            var efActivity = GetEntityByID(id);

            var activity = CreateModelFromEntity(efActivity);
            if (populateCustomFieldValues)
                CustomisationUtilities.PopulateCustomFieldValues(id, "Activity",
                    activity, CRM.Entities.EFCustomisations, CRM.SqlConnection);

            return activity;
        }

        /// <summary>
        /// Only the signed-in user's own grid can be requested. The first item of the returned
        /// tuple is the processor's result table and the second is its total count.
        /// </summary>
        public (DataTable, int) GetGridForUser(int userID, GridRequest gridRequest)
        {
            CRM.AuthoriseAccess();
            if (userID != CRM.User.ID)
                throw new NotAuthorisedException("CANNOT_ACCESS_THIS_USERS_ACTIVITIES");

            var processor = new ActivityGridProcessor(CRM.SqlConnection, CRM.LazyOwners);

            // The same helper builds both filters: passing true gives the manager-access variant,
            // which goes to Process, and passing false gives the filter merged into the request.
            var managerAccessFilter = GridRequestFilterUtilities.GetUserRestrictionAsActivityFilter(CRM.User, true);
            var standardRestrictionFilter = GridRequestFilterUtilities.GetUserRestrictionAsActivityFilter(CRM.User, false);
            gridRequest = GridRequestFilterUtilities.NewGridRequestFromGridRequestAndRestrictionFilter(gridRequest, standardRestrictionFilter);

            processor.Process(gridRequest, managerAccessFilter);
            return (processor.Result, processor.TotalCount);
        }

        /// <summary>
        /// When there are no activities, both years come back as null instead of calling Min or Max
        /// on an empty set. No filter is applied, so rows marked IsDeleted are included.
        /// </summary>
        public (int? minYear, int? maxYear) GetMinMaxActivityYears()
        {
            CRM.AuthoriseAccess();
            var minYear = CRM.Entities.EFActivities.Any() ? CRM.Entities.EFActivities.Min(a => a.Date).Year : (int?)null;
            var maxYear = CRM.Entities.EFActivities.Any() ? CRM.Entities.EFActivities.Max(a => a.Date).Year : (int?)null;
            return (minYear, maxYear);
        }

        public ActivityParentContact GetParentContactMetadata(int parentID)
        {
            CRM.AuthoriseAccess();
            var efParentContact = CRM.Entities.EFContacts.Find(parentID); // No permission checks to avoid slow loading
            string accountNumber = null;

            // The account number comes from the record itself when it is an Account and from its
            // parent when it is a Contact. Any other type, such as Lead, leaves it null.
            if (efParentContact.Type == "Account")
                accountNumber = efParentContact.Number;
            else if (efParentContact.Type == "Contact")
                accountNumber = efParentContact.Parent.Number;

            return new ActivityParentContact
            {
                ID = efParentContact.ID,
                AccountNumber = accountNumber,
                Name = efParentContact.Name,
                Type = efParentContact.Type,
            };
        }

        /// <summary>
        /// This is a soft delete: the row stays, and only IsDeleted and the modified audit fields
        /// change, after the edit check.
        /// </summary>
        public void SetIsDeleted(int id)
        {
            AuthoriseUpdate(id);
            var efEntity = GetEntityByID(id);
            efEntity.ModifiedByID = CRM.User.ID;
            efEntity.ModifiedOn = DateTime.UtcNow;
            efEntity.IsDeleted = true;
            CRM.Entities.SaveChanges();
        }

        public void SetIsDeleted(List<int> ids)
        {
            // The single-ID overload runs for each ID through the base bulk helper, with "Subject"
            // passed as the label.
            ProcessBulkOperation(SetIsDeleted, ids, "Subject");
        }

        public void Update(Activity model)
        {
            AuthoriseUpdate(model.ID);
            Validate(model);

            // The stored row is read before the transaction, so the created fields and the date
            // and owner fallbacks come from the saved data rather than from the caller's model.
            var efEntity = GetEntityByID(model.ID);
            using (var transaction = CRM.Entities.Database.BeginTransaction())
            {
                model.ModifiedByID = CRM.User.ID;
                model.ModifiedOn = DateTime.UtcNow;
                // The created fields are copied back from the stored row so that MapModelToEntity
                // cannot overwrite them with whatever the caller sent.
                model.CreatedByID = efEntity.CreatedByID;
                model.CreatedOn = efEntity.CreatedOn;

                SetActivityDate(model, efEntity);

                // On update, an OwnerID of 0 means the owner is unchanged, so the stored owner is
                // kept.
                if (model.OwnerID == 0)
                {
                    model.OwnerID = efEntity.OwnerID;
                }

                MapModelToEntity(model, efEntity);
                CRM.Entities.SaveChanges();

                CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Activity", model.CustomFieldValues);

                transaction.Commit();
            }
        }

        /// <summary>
        /// The Date is chosen from the type name. Task uses End, the three appointment-like types
        /// use Start, and any other type gets the current time on create or keeps its stored Date
        /// on update. For example, a Meeting from 09:00 to 10:00 is dated 09:00, while a Task with
        /// the same times is dated 10:00. Single requires that TypeID matches exactly one type, and
        /// the chosen Start or End must have a value.
        /// </summary>
        private void SetActivityDate(Activity model, EFActivity existingEntity = null)
        {
            var activityTypeName = CRM.Entities.EFActivity_Types.Single(at => at.ID == model.TypeID).Name;

            switch (activityTypeName)
            {
                case "Task":
                    model.Date = model.End.Value;
                    break;
                case "Personal Appointment":
                case "Meeting":
                case "Phone Log":
                    model.Date = model.Start.Value;
                    break;
                default:
                    if (existingEntity == null) // for Create
                        model.Date = DateTime.UtcNow;
                    else // for Update
                        model.Date = existingEntity.Date;
                    break;
            }
        }

        /// <summary>
        /// Messages from the model annotations, the Start and End check and the custom field checks
        /// are collected into one list, then thrown as a single NotValidException. Equal Start and
        /// End values pass.
        /// </summary>
        public void Validate(Activity model)
        {
            var messages = EntityContext<Activity, EFActivity>.ValidateModel(model);

            if (model.Start != null && model.End != null)
            {
                if (model.Start.Value > model.End.Value)
                {
                    var propertyName = "End";
                    // The error is attached to the End property, with the code
                    // MUST_BE_AFTER:Start.
                    var message = $"MUST_BE_AFTER:{nameof(model.Start)}";
                    messages.Add(new Message(propertyName, message));
                }
            }

            messages.AddRange(CustomisationUtilities.ValidateCustomFieldValues(CRM, "Activity", model));

            if (messages.Any())
                throw new NotValidException(new Report("Activity", model.ID.ToString(), messages));
        }

    }
}
