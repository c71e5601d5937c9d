/*
 * Declares audit log reads, paged with optional search and username filters, plus entity mapping
 * helpers and writers that record property changes and email changes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a logAudit context
    /// </summary>
    public interface ILogAuditContext
    {
        PageResponse<LogAudit> GetAll( PageRequest pageRequest, string search = null, string username = null );
        LogAudit GetByID( int id );
        IEnumerable<string> UniqueUsernamesAndAdministrators();

        // IModelContext implementations
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
        void AddEntity( EFLogAudit entity );
        LogAudit CreateModelFromEntity( EFLogAudit entity );
        IEnumerable<LogAudit> CreateModelsFromEntities( IEnumerable<EFLogAudit> entities );
        EFLogAudit FindEntityByID( params object[] keyValues );
        EFLogAudit GetEntityByID( params object[] keyValues );

        /// <summary>
        /// Receives the property as an Expression&lt;Func&lt;TValue&gt;&gt; together with the new
        /// value, and optionally a database name, a changed user name and a formatter from TValue
        /// to string.
        /// </summary>
        void Update<TValue>(Expression<Func<TValue>> property, TValue newValue, string databaseName = null, string changedUserName = null, Func<TValue, string> formatter = null);

        void LogEmailChanged(IUserIdentifier changedUser, string oldEmail, string newEmail);

        /// <summary>
        /// Takes the same changed user and old and new email addresses as LogEmailChanged above.
        /// </summary>
        void LogEmailChangedAndPersist(IUserIdentifier changedUser, string oldEmail, string newEmail);
    }
}
