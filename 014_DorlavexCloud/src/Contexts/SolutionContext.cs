/*
 * Manages solution records for administrators: every public operation is gated on the
 * Administration_Solutions permission, then reads or changes the EFSolutions set through the
 * shared Cloud entities. Create and Update stamp the current user and UTC time, validate the
 * model, including a case-insensitive unique name, map it onto the entity and save. Create, Update
 * and Delete each write an audit entry only after SaveChanges returns. Lookups by name lower-case
 * both sides, so "Alpha" and "ALPHA" count as the same solution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts
{
    public class SolutionContext : CloudEntityContext<Solution, EFSolution>
    {
        public SolutionContext(CloudContext cloud) : base(cloud, cloud.Entities)
        {
        }

        /// <summary>
        /// Each Authorise method returns quietly when the current user holds
        /// Administration_Solutions and otherwise throws NotAuthorisedException, so callers check
        /// no return value.
        /// </summary>
        private void AuthoriseCreate()
        {
            if (Cloud.IsAuthorised("Administration_Solutions"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        private void AuthoriseDelete()
        {
            if (Cloud.IsAuthorised("Administration_Solutions"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        private void AuthoriseRead()
        {
            if (Cloud.IsAuthorised("Administration_Solutions"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        private void AuthoriseWrite()
        {
            if (Cloud.IsAuthorised("Administration_Solutions"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void Create(Solution model)
        {
            AuthoriseCreate();

            // The stamp is set on the model before Validate and MapModelToEntity, so it is
            // validated and carried onto the new entity along with the other fields.
            model.ModifiedByID = Cloud.User.ID;
            model.ModifiedOn = DateTime.UtcNow;

            Validate(model);
            var entity = new EFSolution();
            MapModelToEntity(model, entity);

            Cloud.Entities.EFSolutions.Add(entity);
            Cloud.Entities.SaveChanges();

            // The entity's ID is only known once SaveChanges has inserted the row; copying it back
            // lets both the caller and the audit entry see the new key.
            model.ID = entity.ID;
            CreateAuditLog("Created", model);
        }

        public void Delete(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);

            Cloud.Entities.EFSolutions.Remove(entity);
            Cloud.Entities.SaveChanges();

            // The audit model is built from the removed entity object, whose in-memory values
            // still hold the deleted solution's ID, name and description.
            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        public IEnumerable<Solution> GetAll(string search = null)
        {
            // A default PageRequest is passed and only the page's Results are returned, so the
            // total count is dropped.
            return GetAll(new PageRequest(), search).Results;
        }

        public PageResponse<Solution> GetAll(PageRequest request, string search = null)
        {
            Cloud.Authorise("Administration_Solutions");

            IQueryable<EFSolution> entities = Cloud.Entities.EFSolutions;
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Filtering is a case-insensitive substring match: search "pay" keeps a solution
                // named "Payroll Suite". A null, empty or whitespace search adds no filter.
                entities = entities.Where(s => s.Name.ToLower().Contains(search.ToLower()));
            }

            var count = 0;
            // Query fills count alongside the paged rows; ToList runs the query before the
            // entities are turned into models.
            var result = Query(out count, entities, request).ToList();

            return new PageResponse<Solution>(CreateModelsFromEntities(result), count);
        }

        public Solution GetByID(int id)
        {
            AuthoriseRead();

            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public Solution GetByName(string Name)
        {
            AuthoriseRead();

            var entity = GetEntityByName(Name);
            return CreateModelFromEntity(entity);
        }

        public void Update(Solution model)
        {
            AuthoriseWrite();

            // The stored entity is fetched before any stamping or validation, so an unknown ID
            // reaches GetEntityByID ahead of the other checks.
            var entity = GetEntityByID(model.ID);

            model.ModifiedByID = Cloud.User.ID;
            model.ModifiedOn = DateTime.UtcNow;

            Validate(model);

            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        internal EFSolution FindEntityByName(string name)
        {
            // SingleOrDefault returns null when nothing matches and throws if two names collide
            // once lower-cased, which the NOT_UNIQUE check in Validate is there to prevent.
            return Cloud.Entities.EFSolutions.SingleOrDefault(s => s.Name.ToLower() == name.ToLower());
        }

        internal EFSolution GetEntityByName(string name)
        {
            var entity = FindEntityByName(name);
            if (entity == null)
            {
                throw new NotFoundException(typeof(Solution));
            }

            return entity;
        }

        private void CreateAuditLog(string type, Solution model)
        {
            var description = new StringBuilder();
            description.AppendLine($"Solution {type}:");
            description.AppendLine($"ID: {model.ID}");
            description.AppendLine($"Name: {model.Name}");
            description.AppendLine($"Description: {model.Description}");

            Cloud.LogAudit(description.ToString(), "SOLUTION");
        }

        private void Validate(Solution model)
        {
            var messages = ValidateModel(model);

            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // Rows with the model's own ID are skipped, so an update that keeps or only
                // recases its name passes, while a new model is compared with every row whose ID
                // differs from its own. Example: stored solution 3 named "Alpha"; updating 3 to
                // "ALPHA" passes, but another solution named "alpha" adds NOT_UNIQUE.
                if (Cloud.Entities.EFSolutions.Any(s => s.ID != model.ID && s.Name.ToLower() == model.Name.ToLower()))
                {
                    messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
                }
            }

            // Messages from ValidateModel and the uniqueness check are gathered first, so one
            // NotValidException reports every problem together.
            if (messages.Any())
            {
                throw new NotValidException(new Report(nameof(Solution), model.ID.ToString(), messages));
            }
        }
    }
}
