/*
 * Administers soft-deleted contacts: lists them, restores them, or removes them for good. The
 * ModelToEntityPropertiesMap makes the Deleted model read ModifiedByID and ModifiedOn as who
 * deleted the contact and when. Hard deletes remove child contacts and attendee records before the
 * contact itself, in one SaveChanges. Restores clear IsDeleted and stamp the current user and one
 * UTC time on the contact, its activities, its children and a deleted parent.
 */
namespace Dorlavex.CRM.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Entities;
    using Models;
    using Shared.Helpers;

    public class DeletedContext : CRMEntityContext<Deleted, EFContact>
    {
        public DeletedContext(CRMContext crm) : base(crm, () => crm.Entities) 
        {
            // Case-insensitive keys let sort or filter names such as "deletedon" resolve to
            // ModifiedOn.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"DeletedByID", "ModifiedByID"},
                {"DeletedOn", "ModifiedOn"}
            };
        }

        private void AuthoriseAdminister()
        {
            CRM.AuthoriseAdministrator();
        }

        public void Delete(List<int> ids)
        {
            ProcessBulkOperation(Delete, ids, "Name");
        }

        public void Delete(int id)
        {
            AuthoriseAdminister();

            var entity = GetEntityByID(id);
            // Both collections are copied first, so removing items from the context does not
            // change a collection while it is being iterated.
            var children = entity.Children.ToList();
            var attendee = entity.Attendees.ToList();

            foreach (var child in children)
            {
                CRM.Entities.EFContacts.Remove(child);
            }

            foreach (var efAttendee in attendee)
            {
                CRM.Entities.EFAttendees.Remove(efAttendee);
            }

            CRM.Entities.EFContacts.Remove(entity);
            // One save commits the child, attendee and contact removals together.
            CRM.Entities.SaveChanges();
        }

        public PageResponse<Deleted> GetAll(PageRequest request, string type)
        {
            AuthoriseAdminister();

            var query = CRM.Entities.EFContacts.Where(c => c.IsDeleted);

            if (!string.IsNullOrWhiteSpace(type))
            {
                // Both sides are lower-cased, so the type match ignores case.
                query = query.Where(c => c.Type.ToLower() == type.ToLower());
            }

            var entities = Query(out var count, query, request);

            return new PageResponse<Deleted>(CreateModelsFromEntities(entities), count);
        }

        public IEnumerable<string> GetDeletedContactTypes()
        {
            // Distinct contact types present among soft-deleted contacts.
            return CRM.Entities.EFContacts.Where(c => c.IsDeleted).Select(c => c.Type).Distinct();
        }

        public void Purge()
        {
            AuthoriseAdminister();

            // Every soft-deleted contact is removed along with its children and attendees, and the
            // single save at the end commits all of them at once.
            var entities = CRM.Entities.EFContacts.Where(c => c.IsDeleted).ToList();
            foreach (var entity in entities)
            {
                var children = entity.Children.ToList();
                var attendee = entity.Attendees.ToList();

                foreach (var child in children)
                {
                    CRM.Entities.EFContacts.Remove(child);
                }

                foreach (var efAttendee in attendee)
                {
                    CRM.Entities.EFAttendees.Remove(efAttendee);
                }

                CRM.Entities.EFContacts.Remove(entity);
            }
            CRM.Entities.SaveChanges();
        }

        public void Restore(int deletedID)
        {
            AuthoriseAdminister();

            var entity = GetEntityByID(deletedID);

            // One timestamp and user ID are shared by every record restored in this call.
            var utcNow = DateTime.UtcNow;
            var currentUserID = CRM.User.ID;

            RestoreContactValues(entity, currentUserID, utcNow);

            foreach (var activity in entity.Activities.ToList())
            {
                RestoreActivityValues(activity, currentUserID, utcNow);
            }

            // The parent is restored, with its activities, only if it is itself deleted.
            if (entity.ParentID != null)
            {
                var parent = GetEntityByID(entity.ParentID);
                if (parent.IsDeleted)
                {
                    RestoreContactValues(parent, currentUserID, utcNow);

                    foreach (var activity in parent.Activities.ToList())
                    {
                        RestoreActivityValues(activity, currentUserID, utcNow);
                    }
                }
            }

            // Children are restored whatever their current flag, each with its activities.
            foreach (var child in entity.Children.ToList())
            {
                RestoreContactValues(child, currentUserID, utcNow);

                foreach (var activity in child.Activities.ToList())
                {
                    RestoreActivityValues(activity, currentUserID, utcNow);
                }
            }

            CRM.Entities.SaveChanges();
        }

        public void Restore(List<int> deletedIDs)
        {
            // Each ID goes through Restore(int), so each one runs its own authorisation and save.
            ProcessBulkOperation(Restore, deletedIDs, "Name");
        }

        private static void RestoreActivityValues(EFActivity entity, int modifiedByID, DateTime modifiedOn)
        {
            entity.ModifiedByID = modifiedByID;
            entity.ModifiedOn = modifiedOn;
            entity.IsDeleted = false;
        }

        private static void RestoreContactValues(EFContact entity, int modifiedByID, DateTime modifiedOn)
        {
            entity.ModifiedByID = modifiedByID;
            entity.ModifiedOn = modifiedOn;
            entity.IsDeleted = false;
        }
    }
}
