/*
 * Stores file attachments that belong to activities. Every operation is authorised against the
 * parent activity through the activity context. Adding or removing an attachment requires edit
 * rights on the activity, and reading requires view rights. Create stamps the audit fields before
 * insert and copies the generated ID back onto the model.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.LegacyContextHelpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    public class AttachmentContext : CRMEntityContext<Attachment, EFAttachment>
    {
        public AttachmentContext(CRMContext crm) : base(crm, () => crm.Entities)
        { }

        public void Create(Attachment model)
        {
            // Adding a file counts as editing its activity, so edit rights on ActivityID are
            // checked before validation and saving.
            CRM.Activities.AuthoriseUpdate(model.ActivityID);

            Validate(model);

            model.CreatedByID = CRM.User.ID;
            model.CreatedOn = DateTime.UtcNow;
            model.ModifiedByID = CRM.User.ID;
            model.ModifiedOn = DateTime.UtcNow;

            var efAttachment = new EFAttachment();
            MapModelToEntity(model, efAttachment);

            CRM.Entities.EFAttachments.Add(efAttachment);
            CRM.Entities.SaveChanges();

            model.ID = efAttachment.ID;
        }

        public void Delete(int id)
        {
            // The entity is loaded first because the authorisation target is its ActivityID. The
            // row is then removed outright, not soft-deleted.
            var efAttachment = GetEntityByID(id);
            CRM.Activities.AuthoriseUpdate(efAttachment.ActivityID);

            CRM.Entities.EFAttachments.Remove(efAttachment);
            CRM.Entities.SaveChanges();
        }

        public void Delete(List<int> ids)
        {
            ProcessBulkOperation(Delete, ids, "Attachment");
        }

        public PageResponse<Attachment> GetAttachmentsForActivity(int activityID, PageRequest pageRequest)
        {
            CRM.Activities.AuthoriseGet(activityID);

            // The filter by activity is built here, and the page request is passed to the base
            // Query together with this filtered set.
            var attachments = CRM.Entities.EFAttachments.Where(a => a.ActivityID == activityID);
            var queryResult = Query(out int totalCount, attachments, pageRequest);

            return new PageResponse<Attachment>(CreateModelsFromEntities(queryResult), totalCount);
        }

        public Attachment GetByID(int id)
        {
            // The attachment is loaded before the check because its ActivityID decides whether the
            // user may view it.
            var efResult = GetEntityByID(id);
            CRM.Activities.AuthoriseGet(efResult.ActivityID);
            return CreateModelFromEntity(efResult);
        }

        public void Validate(Attachment model)
        {
            var messages = EntityContext<Attachment, EFAttachment>.ValidateModel(model);
            if (messages.Any())
                throw new NotValidException(new Report("Attachment", model.ID.ToString(), messages));
        }
    }
}
