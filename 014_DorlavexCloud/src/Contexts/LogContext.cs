/*
 * Stores and queries application log entries, mainly audit and error records, through the shared
 * entity set. Reading, updating and deleting require Administration_Logs through the injected
 * authorisation requestor, while the per-organisation listing hands its check to the organisation
 * authoriser. The Write helpers build a Log model with a UTC timestamp, the resolved organisation
 * and a fallback username, then pass it to Create. Create runs no permission check and saves only
 * when no other changes are pending. Delete and DeleteAll write their own audit entry after
 * removing rows, and Validate rejects an organisation ID that does not resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using Dorlavex.Cloud.Models.Users;
using Dorlavex.Cloud.Contexts.Authorisers;
using Shared.App.Session;
using Shared.Sql.Connection;

namespace Dorlavex.Cloud.Contexts
{
    using Log = Dorlavex.Cloud.Models.Log;

    public class LogContext : EntityContext<Log, Entities.Log>, ILogContext
    {
        /// <summary>
        /// All collaborators are injected. The entity set goes to the base class and is also kept
        /// as CloudEntities for direct queries and saves.
        /// </summary>
        internal LogContext(
            ICloudEntities cloudEntities,
            ICloudAuthorisationRequestor cloudAuthorisationRequestor,
            IUsernameProvider usernameProvider,
            ICloudSqlConnectionCache cloudSqlConnectionCache,
            IUnauthenticatedOrganisationRepository unauthenticatedOrganisationRepository,
            IOrganisationAuthoriser organisationAuthoriser)
            : base(cloudEntities)
        {
            CloudAuthorisationRequestor = cloudAuthorisationRequestor;
            CloudEntities = cloudEntities;
            UsernameProvider = usernameProvider;
            CloudSqlConnectionCache = cloudSqlConnectionCache;
            UnauthenticatedOrganisationRepository = unauthenticatedOrganisationRepository;
            OrganisationAuthoriser = organisationAuthoriser;
        }

        private ICloudAuthorisationRequestor CloudAuthorisationRequestor { get; }
        private IUsernameProvider UsernameProvider { get; }
        private ICloudSqlConnectionCache CloudSqlConnectionCache { get; }
        private IUnauthenticatedOrganisationRepository UnauthenticatedOrganisationRepository { get; }
        private IOrganisationAuthoriser OrganisationAuthoriser { get; }
        private ICloudEntities CloudEntities { get; }

        /// <summary>
        /// The three Authorise methods check the same permission, so delete, read and write access
        /// are not separated.
        /// </summary>
        private void AuthoriseDelete()
        {
            if (CloudAuthorisationRequestor.IsAuthorised("Administration_Logs"))
                return;

            throw new NotAuthorisedException();
        }

        private void AuthoriseRead()
        {
            if (CloudAuthorisationRequestor.IsAuthorised("Administration_Logs"))
                return;

            throw new NotAuthorisedException();
        }

        private void AuthoriseWrite()
        {
            if (CloudAuthorisationRequestor.IsAuthorised("Administration_Logs"))
                return;

            throw new NotAuthorisedException();
        }

        public void Create(Log model)
        {
            // This is checked before anything is added. If the tracker already holds pending
            // changes, the new log joins them and is stored when that work is saved. With nothing
            // pending, it is saved at once.
            var autosave = !CloudEntities.WrappedChangeTracker.HasChanges();

            Validate(model);

            var entity = new Entities.Log();
            MapModelToEntity(model, entity);
            CloudEntities.Logs.Add(entity);
            if (autosave) CloudEntities.SaveChanges();
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            AuthoriseDelete();
            var entity = GetEntityByID(id);
            CloudEntities.Logs.Remove(entity);
            CloudEntities.SaveChanges();

            // The audit entry is written after the save and reuses the removed entity's Detail
            // text.
            WriteAuditLog("Log Deleted: " + Environment.NewLine + " Detail: " + entity.Detail, "LOG");
        }

        public void DeleteAll()
        {
            AuthoriseDelete();

            var sql = "DELETE from [Log];";

            // One SQL statement on the cached connection removes every row, bypassing the entity
            // set and change tracking.
            CloudSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(sql);

            // This entry is written after the purge, so the purge does not remove it.
            WriteAuditLog("All Logs Purged.", "LOG");
        }

        public IEnumerable<Log> GetAll(string component = null, string type = null, string username = null, string search = null)
        {
            var request = new PageRequest();
            return GetAll(request, component, type, username, search).Results;
        }

        public PageResponse<Log> GetAll(PageRequest request, string component = null, string type = null, string username = null, string search = null)
        {
            AuthoriseRead();
            var logs = CloudEntities.Logs.AsQueryable();

            // Blank filters are skipped; when given, component, type and username must match
            // exactly.
            if (!string.IsNullOrWhiteSpace(component))
                logs = logs.Where(l => l.Component.Equals(component));
            if (!string.IsNullOrWhiteSpace(type))
                logs = logs.Where(l => l.Type.Equals(type));
            if(!string.IsNullOrWhiteSpace(username))
                logs = logs.Where(l => l.Username.Equals(username));
            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search text is lowered once outside the query and matched as a substring of
                // Detail or Subdomain, so 'acme' matches a Subdomain of 'Acme'.
                string searchLowered = search.ToLower();
                logs = logs.Where(l =>  l.Detail.ToLower().Contains(searchLowered) ||
                                        l.Subdomain.ToLower().Contains(searchLowered));
            }

            var entities = Query(out int count, logs, request).ToList();
            return new PageResponse<Log>(CreateModelsFromEntities(entities), count);
        }

        public IEnumerable<Log> GetAllForOrganisation(int organisationID)
        {
            var request = new PageRequest();
            return GetAllForOrganisation(organisationID, request).Results;
        }

        public PageResponse<Log> GetAllForOrganisation(int organisationID, PageRequest request)
        {
            // Access is checked for this organisation by the organisation authoriser instead of
            // with Administration_Logs.
            OrganisationAuthoriser.AuthoriseRead(organisationID);
            // Entries with no organisation are excluded.
            var logs = CloudEntities.Logs.Where(l => l.OrganisationID.HasValue && l.OrganisationID.Value == organisationID);
            var count = 0;
            var entities = Query(out count, logs, request);
            return new PageResponse<Log>(CreateModelsFromEntities(entities), count);
        }

        public Log GetByID(int id)
        {
            AuthoriseRead();
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public List<string> GetDistinctComponents()
        {
            AuthoriseRead();
            // Null components are dropped here; the type and username lists below keep a null if
            // one is stored.
            return CloudEntities.Logs.Where(l => l.Component != null).Select(l => l.Component).Distinct().ToList();
        }

        public List<string> GetDistinctTypes()
        {
            AuthoriseRead();
            return CloudEntities.Logs.Select(l => l.Type).Distinct().ToList();
        }

        public List<string> GetDistinctUsernames()
        {
            AuthoriseRead();
            return CloudEntities.Logs.Select(l => l.Username).Distinct().ToList();
        }

        public void Update(Log model)
        {
            AuthoriseWrite();
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            CloudEntities.SaveChanges();
        }

        public void WriteAuditLog(string detail, string component = null, string subdomain = null, string username = null)
        {
            // The organisation ID comes from the subdomain and stays null when no organisation
            // matches.
            var orgId = UnauthenticatedOrganisationRepository.FindEntityBySubdomain(subdomain)?.ID;

            // The username falls back from the argument to the current user and then to an empty
            // string, so the stored value is never null.
            var theUsername = username ?? UsernameProvider.Username ?? "";

            var log = new Log
            {
                Moment = DateTime.UtcNow,
                Username = theUsername,
                Type = "AUDIT",
                Detail = detail,
                OrganisationID = orgId,
                Subdomain = subdomain,
                Component = component
            };

            Create(log);
        }

        public void WriteOrganisationAuditLog(string detail, string component, string subdomain)
        {
            // This passes the current username explicitly; if it is null, WriteAuditLog falls back
            // to the same empty string.
            WriteAuditLog(detail, component, subdomain, UsernameProvider.Username);
        }

        public void WriteErrorLog(string detail, string component = null, string subdomain = null, string username = null)
        {
            // Resolution and fallbacks are the same as in WriteAuditLog; only the type differs.
            var orgId = UnauthenticatedOrganisationRepository.FindEntityBySubdomain(subdomain)?.ID;

            var theUsername = username ?? UsernameProvider.Username ?? "";

            var log = new Log
            {
                Moment = DateTime.UtcNow,
                Username = theUsername,
                Type = "ERROR",
                Detail = detail,
                OrganisationID = orgId,
                Subdomain = subdomain,
                Component = component
            };

            Create(log);
        }

        public void WriteLog(string component, string type, string message)
        {
            // No organisation or subdomain is recorded for these entries.
            var log = new Log
            {
                Moment = DateTime.UtcNow,
                Component = component,
                Type = type,
                Detail = message,
                Username = UsernameProvider.Username ?? string.Empty
            };
            Create(log);
        }

        private void Validate(Log model)
        {
            var messages = ValidateModel(model);

            // An organisation ID must exist when it is set: for example, OrganisationID 42 with no
            // such organisation adds INVALID_VALUE.
            if (model.OrganisationID.HasValue && UnauthenticatedOrganisationRepository.FindEntityById(model.OrganisationID) == null)
                messages.Add(new Message(nameof(model.OrganisationID), "INVALID_VALUE"));

            if (messages.Any())
            {
                // The report is created empty, then filled with every message and thrown once.
                var report = new Report(nameof(Log), model.ID.ToString());
                report.Messages.AddRange(messages);
                throw new NotValidException(report);
            }
        }
    }
}
