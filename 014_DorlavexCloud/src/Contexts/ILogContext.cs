using System.Collections.Generic;
using Dorlavex.Cloud.Models;
using Shared.ContextHelpers;
using Shared.Helpers;

namespace Dorlavex.Cloud.Contexts
{
    public interface ILogContext : IEntityTypeContext<Log, Entities.Log>
    {
        /// <summary>
        /// Create the provided log entry.
        /// </summary>
        void Create(Log model);

        /// <summary>
        /// Delete the log with the provided id.
        /// </summary>
        void Delete(int id);

        /// <summary>
        /// Delete all log entries.
        /// </summary>
        void DeleteAll();

        /// <summary>
        /// Get all logs entries.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="type"></param>
        /// <param name="username"></param>
        /// <param name="search">Search all messages for given string (leading/trailing wildcard applied, e.g., given hello finds password=hello)</param>
        IEnumerable<Log> GetAll(
            string component = null,
            string type = null,
            string username = null,
            string search = null);

        /// <summary>
        /// Get all logs with page filtering
        /// </summary>
        /// <param name="request"></param>
        /// <param name="component"></param>
        /// <param name="type"></param>
        /// <param name="username"></param>
        /// <param name="search">Search all messages for given string (leading/trailing wildcard applied, e.g., given hello finds password=hello)</param>
        PageResponse<Log> GetAll(
            PageRequest request,
            string component = null,
            string type = null,
            string username = null,
            string search = null);

        /// <summary>
        /// Get all logs entries for this organisation.
        /// </summary>
        IEnumerable<Log> GetAllForOrganisation(int organisationID);

        /// <summary>
        /// Get all logs entries for this organisation with page filtering.
        /// </summary>
        PageResponse<Log> GetAllForOrganisation(int organisationID, PageRequest request);

        /// <summary>
        /// Get log with the given id.
        /// </summary>
        Log GetByID(int id);

        /// <summary>
        /// Get all Distinct Components from Log
        /// </summary>
        /// <returns></returns>
        List<string> GetDistinctComponents();

        /// <summary>
        /// Get all Distinct Types from Log
        /// </summary>
        /// <returns></returns>
        List<string> GetDistinctTypes();

        /// <summary>
        /// Get all Distinct Users from Log
        /// </summary>
        /// <returns></returns>
        List<string> GetDistinctUsernames();

        /// <summary>
        /// Update log entry to the provided values.
        /// </summary>
        void Update(Log model);

        /// <summary>
        /// Writes an audit log.
        /// </summary>
        ///<remarks>
        /// Public so that it can be called from the web API but internally recorded as an AUDIT log for the Cloud Configurator.
        /// </remarks>
        void WriteAuditLog(string detail, string component = null, string subdomain = null, string username = null);

        /// <summary>
        /// Audit log that is tied to an organisation. Unlike WriteAuditLog, component and subdomain
        /// are required and no username can be passed.
        /// </summary>
        void WriteOrganisationAuditLog(string detail, string component, string subdomain);

        /// <summary>
        /// Generic call to write a log.
        /// This is public so that the Web API can write to the log, but writeAuditLog is preferred where possible because
        /// it will be tagged with a username.
        /// </summary>
        ///<remarks>
        /// Public so that it can be called from the web API but internally recorded as an AUDIT log for the Cloud Configurator.
        /// </remarks>
        void WriteLog(string component, string type, string message);
    }
}
