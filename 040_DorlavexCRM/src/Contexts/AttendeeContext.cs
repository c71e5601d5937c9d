/*
 * Manages the attendees of an activity, each of whom is linked to a contact-type record, to a
 * system user, or to neither. Create copies the name and email from the linked record before
 * validating, and it stamps the parent activity's modified fields in the same save as the insert.
 * The bulk Create runs the single Create per model and collects the failures into one exception.
 * Reading an activity's attendees loads all of them, refreshes their names and emails, and pages
 * them in memory. All access is checked against the parent activity through the activity context.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Enums;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.LegacyContextHelpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    public class AttendeeContext : CRMEntityContext<Attendee, EFAttendee>
    {
        public AttendeeContext(CRMContext crm) : base(crm, () => crm.Entities)
        { }

        public void Create(Attendee model)
        {
            // Changing the attendee list counts as editing the activity, so this check comes
            // before any lookup or save.
            CRM.Activities.AuthoriseUpdate(model.ActivityID);

            // Populate attendees name and email
            if (model.ContactID != null)
            {
                BaseContact efEntity = null;
                // The contact type picks which context loads the record. The two false arguments
                // are passed to that context's GetByID.
                switch (CRM.EFContactHelper.GetContactType(model.ContactID.Value))
                {
                    case "Contact":
                        efEntity = CRM.Contacts.GetByID(model.ContactID.Value, false, false);
                        break;
                    case "Lead":
                        efEntity = CRM.Leads.GetByID(model.ContactID.Value, false, false);
                        break;
                    case "Account":
                        efEntity = CRM.Accounts.GetByID(model.ContactID.Value, false, false);
                        break;
                }
                model.Name = efEntity.Name;
                model.Email = efEntity.Email;
            }
            else if (model.UserID != null)
            {
                // The user is looked up in the CRM owner list, and its name and email are copied
                // onto the attendee.
                var owner = CRM.Owners.SingleOrDefault(o => o.ID == model.UserID);
                model.Name = owner.Name;
                model.Email = owner.Email;
            }

            Validate(model);

            var efAttendee = new EFAttendee();
            MapModelToEntity(model, efAttendee);

            // The activity is modified in the same context, so the single SaveChanges below stores
            // the new attendee and the activity's modified stamp together.
            var relatedActivity = CRM.Entities.EFActivities.Find(efAttendee.ActivityID);
            relatedActivity.ModifiedByID = CRM.User.ID;
            relatedActivity.ModifiedOn = DateTime.UtcNow;

            CRM.Entities.EFAttendees.Add(efAttendee);

            CRM.Entities.SaveChanges();

            model.ID = efAttendee.ID;
        }

        /// <summary>
        /// Each model is created separately, and a failure is recorded rather than rethrown, so the
        /// loop continues and earlier successes stay saved. For example, with five models and one
        /// failure, four are stored and a BulkOperationException with PassCount 4 and FailCount 1
        /// is thrown after the loop.
        /// </summary>
        public void Create(List<Attendee> models)
        {
            var bulkException = new BulkOperationException();
            var passCount = 0;
            var failCount = 0;
            foreach (var model in models)
            {
                try
                {
                    Create(model);
                    passCount++;
                }
                catch (Exception ex)
                {
                    bulkException.Add(ex, nameof(EntityType.Account), model.ToString(), GetEntityIdentifier(model.ID));
                    failCount++;
                }
            }
            bulkException.PassCount = passCount;
            bulkException.FailCount = failCount;

            if (bulkException.Reports.Any())
                throw bulkException;
        }

        public void Delete(int id)
        {
            // The entity is loaded first because its ActivityID is the authorisation target. The
            // row is then removed outright.
            var efAttendee = GetEntityByID(id);
            CRM.Activities.AuthoriseUpdate(efAttendee.ActivityID);

            CRM.Entities.EFAttendees.Remove(efAttendee);
            CRM.Entities.SaveChanges();
        }

        public void Delete(List<int> ids)
        {
            ProcessBulkOperation(Delete, ids, "Attendee");
        }

        public PageResponse<Attendee> GetAttendeesForActivity(int id, PageRequest pageRequest)
        {
            CRM.Activities.AuthoriseGet(id);

            var attendees = CRM.Entities.EFAttendees.Where(a => a.ActivityID == id);
            // totalCount comes from this unpaged query, so it covers every attendee of the
            // activity, whatever page is requested.
            var queryResult = Query(out int totalCount, attendees, null); // we are paging by memory further down...not sql level

            foreach (var entity in queryResult)
            {
                // The contact takes priority when both IDs are set. If the lookup finds nothing,
                // the stored name and email are left as they were.
                if (entity.ContactID != null)
                {
                    var foundEntity = CRM.Entities.EFContacts.Find(entity.ContactID);
                    if (foundEntity != null)
                    {
                        entity.Name = foundEntity.Name;
                        entity.Email = foundEntity.Email;
                    }
                }
                else if (entity.UserID != null)
                {
                    var foundEntity = CRM.Owners.SingleOrDefault(o => o.ID == entity.UserID);
                    if (foundEntity != null)
                    {
                        entity.Name = foundEntity.Name;
                        entity.Email = foundEntity.Email;
                    }
                }
            }

            var models = CreateModelsFromEntities(queryResult);
            // A null page request returns every attendee. Otherwise the page is cut from the
            // mapped models in memory.
            if (pageRequest != null)
                models = models.AsQueryable().ApplyPageRequest(pageRequest);

            return new PageResponse<Attendee>(models, totalCount);
        }

        public Attendee GetByID(int id)
        {
            var efResult = GetEntityByID(id);
            CRM.Activities.AuthoriseGet(efResult.ActivityID);
            return CreateModelFromEntity(efResult);
        }

        /// <summary>
        /// A failed bulk item is labelled with the stored attendee's name, or with the ID as text
        /// when no row has that ID.
        /// </summary>
        private string GetEntityIdentifier(int id)
        {
            var entity = FindEntityByID(id);
            if (entity != null)
            {
                return entity.Name;
            }

            return id.ToString();
        }

        public void Validate(Attendee model)
        {
            var messages = EntityContext<Attendee, EFAttendee>.ValidateModel(model);
            if (messages.Any())
                throw new NotValidException(new Report("Attendee", model.ID.ToString(), messages));
        }
    }
}
