/*
 * Administers SQL server records: create, delete, update and the paged reads are gated on the
 * Administration_Sqlservers permission, the reads that take authoriseAction let callers turn that
 * check off, and the name lookups and finders lower down run without it. Create and Update
 * validate unique name and server, map the model onto the entity through a property-name map,
 * save, then write an audit entry. Deletion is refused while any organisation still uses the
 * server, and an update may not move a server to another region. A null password on update keeps
 * the stored one.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Text;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts
{
    public class SqlServerContext : CloudEntityContext<SqlServer, Dorlavex.Cloud.Entities.SqlServer>
    {
        public SqlServerContext(CloudContext cloud) : base(cloud, cloud.Entities)
        {
            // The model calls its credentials SqlUsername and SqlPassword while the entity uses
            // Username and Password; this map pairs those names for the context's model-to-entity
            // mapping, matching keys without regard to case.
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {nameof(SqlServer.SqlUsername), nameof(Dorlavex.Cloud.Entities.SqlServer.Username)},
                {nameof(SqlServer.SqlPassword), nameof(Dorlavex.Cloud.Entities.SqlServer.Password)}
            };
        }

        /// <summary>
        /// Public, so other code can check the Administration_Sqlservers permission ahead of a
        /// call; it returns when granted and throws NotAuthorisedException otherwise, as do the
        /// three siblings below.
        /// </summary>
        public void AuthoriseCreate()
        {
            if (Cloud.IsAuthorised("Administration_Sqlservers"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseDelete()
        {
            if (Cloud.IsAuthorised("Administration_Sqlservers"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseRead()
        {
            if (Cloud.IsAuthorised("Administration_Sqlservers"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseWrite()
        {
            if (Cloud.IsAuthorised("Administration_Sqlservers"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void Create(SqlServer model)
        {
            AuthoriseCreate();

            Validate(model);
            var entity = new Dorlavex.Cloud.Entities.SqlServer();
            MapModelToEntity(model, entity);

            Cloud.Entities.SqlServers.Add(entity);
            Cloud.Entities.SaveChanges();

            model.ID = entity.ID;
            CreateAuditLog("Created", model);
        }

        public void Delete(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);
            // A server with linked organisations cannot be removed; the request fails with
            // SERVER_CANNOT_BE_DELETED before anything is removed or audited.
            if (entity.Organisations.Count > 0)
            {
                var messages = new List<Message>
                {
                    new Message("SERVER_CANNOT_BE_DELETED")
                };
                throw new NotValidException(new Report(nameof(Models.SqlServer), entity.ID.ToString(), messages));
            }

            Cloud.Entities.SqlServers.Remove(entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        /// <summary>
        /// Passing authoriseAction false skips AuthoriseRead; a default PageRequest is used and
        /// only Results are kept.
        /// </summary>
        public IEnumerable<SqlServer> GetAll(bool authoriseAction = true)
        {
            return GetAll(new PageRequest(), authoriseAction).Results;
        }

        public PageResponse<SqlServer> GetAll(PageRequest request, bool authoriseAction = true)
        {
            if (authoriseAction)
            {
                AuthoriseRead();
            }

            var count = 0;
            // Query is given no filter, so all servers are paged, and count receives the total.
            var result = Query(out count, request: request).ToList();

            return new PageResponse<SqlServer>(CreateModelsFromEntities(result), count);
        }

        public SqlServer GetByID(int id, bool authoriseAction = true)
        {
            if (authoriseAction)
            {
                AuthoriseRead();
            }

            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// No permission check runs here; an unmatched name throws NotFoundException for the
        /// SqlServer model.
        /// </summary>
        public SqlServer GetByName(string name)
        {
            var entity = FindEntityByName(name);
            if (entity == null)
            {
                throw new NotFoundException(typeof(Models.SqlServer));
            }

            return CreateModelFromEntity(entity);
        }

        public SqlServer GetByServerName(string serverName)
        {
            var entity = FindEntityByServerName(serverName);

            return CreateModelFromEntity(entity);
        }

        public void Update(SqlServer model)
        {
            AuthoriseWrite();
            // Validation runs before the stored entity is loaded, so a name or server clash is
            // reported even when the ID does not exist.
            Validate(model);

            var entity = GetEntityByID(model.ID);

            // A null password means keep the current one: it is filled from the entity before
            // mapping, so MapModelToEntity does not overwrite the stored password with null. An
            // empty string is not null and is kept as given.
            model.SqlPassword = model.SqlPassword ?? entity.Password;
            // Region is fixed once the server exists; a changed RegionID raises
            // SERVER_REGION_CANNOT_BE_UPDATED and nothing is saved or audited.
            if (model.RegionID != entity.RegionID)
            {
                var messages = new List<Message>
                {
                    new Message("SERVER_REGION_CANNOT_BE_UPDATED")
                };

                throw new NotValidException(new Report(nameof(Models.SqlServer), model.ID.ToString(), messages));
            }

            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        internal Dorlavex.Cloud.Entities.SqlServer FindEntityByName(string name)
        {
            return Cloud.Entities.SqlServers.SingleOrDefault(ss => ss.Name.ToLower() == name.ToLower());
        }

        /// <summary>
        /// Counts the organisations linked to the server, the same figure Delete checks before
        /// refusing.
        /// </summary>
        public int GetOrganisationCount(int id)
        {
            return GetEntityByID(id).Organisations.Count;
        }

        public Dorlavex.Cloud.Entities.SqlServer FindEntityById(int? id)
        {
            return Cloud.Entities.SqlServers.SingleOrDefault(s => s.ID == id);
        }

        private void CreateAuditLog(string type, SqlServer model)
        {
            var description = new StringBuilder();
            description.AppendLine($"Server {type}:");
            description.AppendLine($"ID: {model.ID}");
            description.AppendLine($"Name: {model.Name}");
            description.AppendLine($"Server: {model.Server}");

            // The username is left out of deletion entries, and no entry ever includes the
            // password.
            if (type != "Deleted")
            {
                description.AppendLine($"Username: {model.SqlUsername}");
            }

            Cloud.LogAudit(description.ToString(), "SERVER");
        }

        private Dorlavex.Cloud.Entities.SqlServer FindEntityByServerName(string serverName)
        {
            // The match is on the Name column, not Server: both sides are trimmed and lower-cased,
            // so " db1 " finds a server named "DB1".
            return Cloud.Entities.SqlServers.SingleOrDefault(s => s.Name.Trim().ToLower() == serverName.Trim().ToLower());
        }

        private void Validate(SqlServer model)
        {
            var messages = ValidateModel(model);

            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                if (Cloud.Entities.SqlServers.Any(s => s.ID != model.ID && s.Name.ToLower() == model.Name.ToLower()))
                {
                    messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
                }
            }

            // Server addresses must be unique too, compared case-insensitively and skipping the
            // model's own row; Name and Server clashes each add their own NOT_UNIQUE message
            // before the single throw.
            if (!string.IsNullOrWhiteSpace(model.Server))
            {
                if (Cloud.Entities.SqlServers.Any(s => s.ID != model.ID && s.Server.ToLower() == model.Server.ToLower()))
                {
                    messages.Add(new Message(nameof(model.Server), "NOT_UNIQUE"));
                }
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report(nameof(SqlServer), model.ID.ToString(), messages));
            }
        }
    }
}
