/*
 * Manages regions behind the "Administration_Regions" permission and writes an audit entry after
 * each create, update and delete. Validate keeps region names unique ignoring case. Delete refuses
 * a region that still has organisations or SQL servers. Read methods take an authoriseAction flag
 * so callers can skip the permission check. The name lookups and count helpers do no check at all.
 */
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dorlavex.Cloud.Contexts
{
    public class RegionContext : CloudEntityContext<Models.Region, Entities.Region>
    {
        public RegionContext(CloudContext cloud) : base(cloud, cloud.Entities)
        {
        }

        /// <summary>
        /// All four Authorise methods test the same permission, so a user who may read regions may
        /// also create, change and delete them.
        /// </summary>
        public void AuthoriseCreate()
        {
            if (!Cloud.IsAuthorised("Administration_Regions"))
                throw new NotAuthorisedException();
        }

        public void AuthoriseDelete()
        {
            if (!Cloud.IsAuthorised("Administration_Regions"))
                throw new NotAuthorisedException();
        }

        public void AuthoriseRead()
        {
            if (!Cloud.IsAuthorised("Administration_Regions"))
                throw new NotAuthorisedException();
        }

        public void AuthoriseWrite()
        {
            if (!Cloud.IsAuthorised("Administration_Regions"))
                throw new NotAuthorisedException();
        }

        public void Create(Models.Region model)
        {
            AuthoriseCreate();
            Validate(model);

            var entity = new Entities.Region();
            MapModelToEntity(model, entity);
            Cloud.Entities.Regions.Add(entity);
            Cloud.Entities.SaveChanges();
            model.ID = entity.ID;

            // The audit entry is written after saving, so it records the ID the store assigned.
            CreateAuditLog("Created", model);
        }

        public void Delete(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);

            // A region still linked to any organisation or SQL server is refused with a report,
            // and nothing is removed.
            if (entity.Organisations.Count > 0 || entity.SqlServers.Count > 0)
            {
                var messages = new List<Message>() { new Message("REGION_CANNOT_BE_DELETED") };

                throw new NotValidException(new Report(nameof(Models.Region), entity.ID.ToString(), messages));
            }

            Cloud.Entities.Regions.Remove(entity);
            Cloud.Entities.SaveChanges();
            // The model is built from the entity after it was removed and saved, so the log still
            // shows its ID and name.
            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        public IEnumerable<Models.Region> GetAll(bool authoriseAction = true)
        {
            // An empty PageRequest is passed to the paged overload, and only its Results are
            // returned; the record count is dropped.
            var request = new PageRequest { };
            return GetAll(request, authoriseAction).Results;
        }

        public PageResponse<Models.Region> GetAll(PageRequest request, bool authoriseAction = true)
        {
            // Passing false skips AuthoriseRead, for callers that have done their own checks.
            if (authoriseAction)
            {
                AuthoriseRead();
            }

            // Query returns the requested page and reports the total matching count through
            // recordCount, and PageResponse carries both.
            var records = Query(out int recordCount, request: request).ToList();

            return new PageResponse<Models.Region>(CreateModelsFromEntities(records), recordCount);
        }

        public Models.Region GetByID(int id, bool authoriseAction = true)
        {
            if (authoriseAction)
            {
                AuthoriseRead();
            }
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// No authorisation check is done here, unlike GetByID.
        /// </summary>
        public Models.Region GetByName(string name)
        {
            var entity = GetEntityByName(name);
            return CreateModelFromEntity(entity);
        }

        public void Update(Models.Region model)
        {
            AuthoriseWrite();

            Validate(model);
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        /// <summary>
        /// These counts load the region and the permission check is skipped, so they can be used to
        /// explain why Delete would refuse.
        /// </summary>
        public int GetOrganisationCount(int id)
        {
            return GetEntityByID(id).Organisations.Count();
        }

        public int GetServerCount(int id)
        {
            return GetEntityByID(id).SqlServers.Count();
        }

        public Entities.Region FindEntityByID(int? id)
        {
            // Find returns null when no region has this key, so callers must handle a missing
            // region themselves.
            return Cloud.Entities.Regions.Find(id);
        }

        internal Entities.Region FindEntityByName(string name)
        {
            // Names are compared lower-cased on both sides. SingleOrDefault throws if two regions
            // differ only by case, which Validate prevents for rows written through Create and
            // Update.
            return Cloud.Entities.Regions.SingleOrDefault(g => g.Name.ToLower() == name.ToLower());
        }

        internal Entities.Region GetEntityByName(string name)
        {
            var entity = FindEntityByName(name);
            if (entity == null) throw new NotFoundException(typeof(Models.Region));
            return entity;
        }

        private void CreateAuditLog(string type, Models.Region model)
        {
            var auditLogEntry = new StringBuilder();

            auditLogEntry.AppendLine("Region " + type + ":");
            auditLogEntry.AppendLine($"ID: {model.ID}");
            auditLogEntry.AppendLine("Name: " + model.Name);

            Cloud.LogAudit(auditLogEntry.ToString(), "REGION", null);
        }

        private void Validate(Models.Region model)
        {
            var messages = ValidateModel(model);

            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // r.ID != model.ID lets an update keep its own name; any other region with the
                // same name in any case makes it fail.
                if (Cloud.Entities.Regions.Any(r => r.ID != model.ID && r.Name.ToLower() == model.Name.ToLower()))
                {
                    messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
                }
            }

            if (messages.Any())
                throw new NotValidException(new Report(nameof(Models.Region), model.ID.ToString(), messages));
        }
    }
}
