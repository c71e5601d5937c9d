/*
 * Stores, reads and deletes rebate attachment rows by translating between the Attachment model and
 * RBTMasterAttachment entities through the base EntityContext mapping. The constructor's map tells
 * that mapping which entity property each model property goes to. Create validates the model,
 * stamps the creation time and user onto it, maps it, saves with change logging, and copies the
 * generated ID back. Reads only return rows of the attachment type that belong to the given
 * rebate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Rebates.Contexts
{
    public class AttachmentContext : EntityContext<Attachment, RBTMasterAttachment>
    {
        internal AttachmentContext(RebatesContext rebates) : base(rebates)
        {
            // Keys are compared ignoring case, so a model property name given in any casing still
            // resolves to its entity property.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { nameof(Attachment.CreatedBy), nameof(RBTMasterAttachment.AddedBy) },
                { nameof(Attachment.CreatedOn), nameof(RBTMasterAttachment.DateAdded) },
                { nameof(Attachment.Data), nameof(RBTMasterAttachment.Attachment) },
                { nameof(Attachment.Description), nameof(RBTMasterAttachment.Note) },
                { nameof(Attachment.FileName), nameof(RBTMasterAttachment.AttachmentName) },
                { nameof(Attachment.RebateID), nameof(RBTMasterAttachment.MasterHeaderID) }
            };
        }

        public void Create(Attachment model)
        {
            Validate(model);

            var entity = new RBTMasterAttachment
            {
                AttachmentType = RebateAttachmentType.Attachment
            };
            // The time and user are set on the model rather than on the entity so that they reach
            // DateAdded and AddedBy through the property map in the next step.
            model.CreatedOn = System.DateTime.UtcNow;
            model.CreatedBy = Rebates.Master.User.Username;
            MapModelToEntity(model, entity);
            Rebates.Entities.RBTMasterAttachments.Add(entity);

            // Passing true lets RebatesEntities queue an audit entry for the owning rebate,
            // because RBTMasterAttachment is one of the types it inspects.
            Rebates.Entities.SaveChanges(true);
            // The entity's ID is only known once the insert has been saved, so it is copied back
            // after SaveChanges.
            model.ID = entity.ID;
        }

        public void Delete(int attachmentId)
        {
            var entity = GetEntityByID(attachmentId);
            Rebates.Entities.RBTMasterAttachments.Remove(entity);
            Rebates.Entities.SaveChanges(true);
        }

        public void Delete(List<int> attachmentIds)
        {
            // Each ID goes through the single-item Delete, which saves on its own, so a failure
            // partway through leaves the earlier deletions committed.
            foreach (var attachmentId in attachmentIds)
            {
                Delete(attachmentId);
            }
        }

        public PageResponse<Attachment> GetAllForRebate(
            int rebateID,
            PageRequest pageRequest)
        {
            // Both conditions apply, so rows of other attachment types on the same rebate are
            // excluded.
            var query = Rebates.Entities.RBTMasterAttachments.Where(g => g.MasterHeaderID == rebateID && g.AttachmentType == RebateAttachmentType.Attachment);
            var rebateAttachmentQuery = Query(out var totalCount, query, pageRequest);

            return new PageResponse<Attachment>(CreateModelsFromEntities(rebateAttachmentQuery), totalCount);
        }

        public Attachment GetByID(int attachmentId)
        {
            var entity = GetEntityByID(attachmentId);
            return CreateModelFromEntity(entity);
        }

        // VALIDATION
        private static void Validate(Attachment model)
        {
            var messages = ValidateModel(model);

            // An empty message list means the model passed and nothing is thrown.
            if (!messages.Any())
            {
                return;
            }

            throw new NotValidException(new Report
            {
                Type = "Attachment",
                Name = model.ID.ToString(),
                Messages = messages
            });
        }
    }
}
