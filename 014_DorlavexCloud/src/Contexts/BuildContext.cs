/*
 * Creates, reads, updates and deletes builds, each tied to a database by DatabaseID. Create and
 * Update both run Validate before mapping and saving. Reads filter builds by database and page
 * them through Query.
 */
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Contexts
{
    public class BuildContext : CloudEntityContext<Models.Build, Entities.Build>
    {
        public BuildContext(CloudContext cloud)
            : base(cloud, cloud.Entities)
        {
        }

        public void Create(Models.Build model)
        {
            Validate(model);

            Entities.Build entity = new Entities.Build();
            MapModelToEntity(model, entity);
            Cloud.Entities.Builds.Add(entity);
            Cloud.Entities.SaveChanges();
            // The stored key is copied back so the caller's model identifies the new row.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            Entities.Build entity = GetEntityByID(id);
            Cloud.Entities.Builds.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public IEnumerable<Models.Build> GetAllForDatabase(int databaseID)
        {
            var request = new PageRequest();
            return GetAllForDatabase(databaseID, request).Results;
        }

        public PageResponse<Models.Build> GetAllForDatabase(int databaseID, PageRequest request)
        {
            // Only builds of the given database enter the paged query. The overload without a
            // request passes a default PageRequest.
            IQueryable<Entities.Build> builds = Cloud.Entities.Builds.Where(b => b.DatabaseID == databaseID);
            int total = 0;
            IQueryable<Entities.Build> entities = Query(out total, builds, request);

            return new PageResponse<Models.Build>(CreateModelsFromEntities(entities), total);
        }

        public Models.Build GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Update(Models.Build model)
        {
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();
        }

        /// <summary>
        /// Model-level messages are joined by a check that DatabaseID names an existing database.
        /// One NotValidException carries them all, keyed by the build's ID as text ("0" for a new
        /// build).
        /// </summary>
        private void Validate(Models.Build model)
        {
            var messages = ValidateModel(model);
            var database = Cloud.Databases.FindEntityByID(model.DatabaseID);
            if (database == null)
                messages.Add(new Message(nameof(Build.DatabaseID), MessageCode.INVALID_VALUE));
            if (messages.Any())
                throw new NotValidException(new Report(nameof(Build), model.ID.ToString(), messages));
        }
    }
}
