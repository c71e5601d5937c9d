/*
 * Records user sessions as rows in the Sessions table and keeps an authorisation cache in step
 * with them. Each path that starts, ends, deletes or purges sessions also updates that cache, by
 * session token, by user, or in full. Some operations go through the EF change tracker and need
 * MasterEntities.SaveChanges. Others run as batch statements or raw SQL straight against the
 * database. The Principal is stored as a JSON string on the entity and rebuilt when the entity is
 * mapped to a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Branding;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Security;
using Dorlavex.SharedModels;
using Shared.Sql.Connection;
using Z.EntityFramework.Plus;
using Session = Dorlavex.Master.Models.Session;

namespace Dorlavex.Master.Contexts;

internal class SessionContext : EntityContext<Session, Dorlavex.Master.Entities.Session>, IInternalSessionContext
{
    public SessionContext(
        IMasterEntities masterEntities,
        IMasterSqlConnectionCache masterSqlConnectionCache,
        IInternalLogAuditContext auditLogger,
        IAuthorisationRequestor authorisationUser,
        ISessionAuthorizationCache sessionAuthorizationCache
    ) : base(masterEntities)
    {
        MasterEntities = masterEntities;
        MasterSqlConnectionCache = masterSqlConnectionCache;
        AuditLogger = auditLogger;
        AuthorisationUser = authorisationUser;
        SessionAuthorizationCache = sessionAuthorizationCache;

        // Translates model property names to entity names, ignoring case, so a model property "id"
        // resolves to the entity's "Token".
        ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"End", "SessionEnd"},
            {"ID", "Token"},
            {"Start", "SessionStart"},
        };
    }

    private IMasterEntities MasterEntities { get; }
    private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
    private IInternalLogAuditContext AuditLogger { get; }
    private IAuthorisationRequestor AuthorisationUser { get; }
    public ISessionAuthorizationCache SessionAuthorizationCache { get; }

    public Session FindByID(Guid id)
    {
        var entity = FindEntityByID(id);
        if (entity is null)
        {
            return null;
        }

        return CreateModelFromEntity(entity);
    }

    public Session GetByID(Guid id)
    {
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    protected override void MapEntityToModel(Dorlavex.Master.Entities.Session entity, Session model)
    {
        base.MapEntityToModel(entity, model);
        // Reverses the ToJsonString serialisation done in StartDorlavexSession, after the base
        // mapping has copied the other properties.
        model.Principal = Principal.FromJsonString(entity.Principal);
    }

    public int DeleteAllForUser(int userID)
    {
        // The Z.EntityFramework.Plus batch Delete runs directly in the database in chunks of 10000
        // rows, bypassing the change tracker, so no SaveChanges is needed.
        int rowsAffected = MasterEntities.Sessions
            .Where(session => session.UserID == userID)
            .Delete(x =>
            {
                x.BatchSize = 10000;
            });

        SessionAuthorizationCache.RemoveForUser(UserId.From(userID));

        return rowsAffected;
    }

    public void End(Guid id)
    {
        var existingSession = FindEntityByID(id);

        if (existingSession is not null)
        {
            // A session that already has an end time is left alone, so ending it twice keeps the
            // first end time.
            if (!existingSession.SessionEnd.HasValue)
            {
                EndSession(existingSession);
                MasterEntities.SaveChanges();
            }
        }
    }

    public void EndAllForUserExceptSpecified(int userID, Guid sessionToKeepOpen)
    {
        // The kept token is excluded, so the caller's current session stays open and stays cached.
        var openSessions = MasterEntities.Sessions.Where(session => session.UserID == userID &&
                                                                    !session.SessionEnd.HasValue &&
                                                                    session.Token != sessionToKeepOpen).ToList();
        // Returning early skips an unnecessary SaveChanges.
        if (openSessions.Count == 0)
        {
            return;
        }

        // ReSharper disable once HeapView.SlowDelegateCreation
        openSessions.ForEach(EndSession);
        MasterEntities.SaveChanges();
    }

    public int EndAllForUsers(IEnumerable<IUserModel> users)
    {
        var userIds = users.Select(user => user.ID);

        // The batch Update writes SessionEnd in one statement at once. The later SaveChanges only
        // commits other tracked changes pending on MasterEntities.
        var rowsAffected = MasterEntities.Sessions
            .Where(session => userIds.Contains(session.UserID)).Where(session => session.SessionEnd == null)
            .Update(session => new Dorlavex.Master.Entities.Session { SessionEnd = DateTime.UtcNow });

        // Every supplied user is audited and evicted, including users who had no open session.
        foreach (var userModel in users)
        {
            AuditLogger.LogForceSignOut(userModel, AuthorisationUser);
            SessionAuthorizationCache.RemoveForUser(UserId.From(userModel.ID));
        }

        MasterEntities.SaveChanges();

        return rowsAffected;
    }

    /// <summary>
    /// Starts a Dorlavex session in the Session table.
    /// </summary>
    public Session StartDorlavexSession(Guid sessionID, int userID, Principal? principal = null)
    {
        var session = CreateOrFetchExistingSession(sessionID, userID);
        // A reused token is reopened: its start time is reset and any end time cleared.
        session.SessionStart = DateTime.UtcNow;
        session.SessionEnd = null;
        session.Application = SessionApplication;
        session.Principal = principal?.ToJsonString();
 
        MasterEntities.SaveChanges();

        // The cache is updated only after SaveChanges succeeds, so a failed save leaves no cached
        // entry.
        SessionAuthorizationCache.AddOrUpdate(sessionID, UserId.From(userID));

        var model = new Session();
        MapEntityToModel(session, model);

        return model;
    }

    public void PurgeForUser(EFUser userEntity)
    {
        // Only marks rows for removal; the caller's SaveChanges commits them, although the cache
        // is cleared at once.
        MasterEntities.Sessions.RemoveRange(userEntity.Sessions);
        SessionAuthorizationCache.RemoveForUser(UserId.From(userEntity.ID));
    }

    public void EndAllSessions()
    {
        // Also closes sessions whose end lies in the future, clamping them to the current UTC
        // time.
        MasterSqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand("UPDATE [dbo].[Session] SET [SessionEnd] = GETUTCDATE() WHERE [SessionEnd] IS NULL OR [SessionEnd] > GETUTCDATE()");
        SessionAuthorizationCache.ClearAll();
    }

    private void EndSession(Dorlavex.Master.Entities.Session sessionToEnd)
    {
        sessionToEnd.SessionEnd = DateTime.UtcNow;
        // The change is not saved here; each caller invokes SaveChanges after ending its sessions.
        SessionAuthorizationCache.Remove(sessionToEnd.Token);
    }

    private Dorlavex.Master.Entities.Session CreateOrFetchExistingSession(Guid sessionID, int userID)
    {
        // An existing row keeps its original UserID; userID is used only when a new row is
        // created.
        var existingSession = FindEntityByID(sessionID);
        if (existingSession is null)
        {
            var session = new Dorlavex.Master.Entities.Session
            {
                Token = sessionID,
                UserID = userID
            };

            // The new row is only added to the context; StartDorlavexSession's SaveChanges
            // persists it.
            MasterEntities.Sessions.Add(session);
            return session;
        }

        return existingSession;
    }

    /// <summary>
    /// Evaluated once when the type is initialised and written to every session started.
    /// </summary>
    private static readonly string SessionApplication = new ConstantBrandProvider().GetBrand().Core.ShortName;
}
