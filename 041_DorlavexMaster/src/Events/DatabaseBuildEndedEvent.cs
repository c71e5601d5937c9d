/*
 * Immutable event message that reports a finished database build. It gives the subdomain, database
 * ID, build GUID, build result, request type and next-gen database version, letting handlers match
 * it to the started event by BuildID.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models;
using Shared.EventBus;
using System;

namespace Dorlavex.Master.Events;

public class DatabaseBuildEndedEvent : IEvent
{
    public DatabaseBuildEndedEvent(string subdomain, int databaseID, Guid buildID, DatabaseBuildResult databaseBuildResult, DatabaseBuildRequestType buildRequestType, long nextGenDatabaseVersion)
    {
        Subdomain = subdomain;
        DatabaseID = databaseID;
        BuildID = buildID;
        DatabaseBuildResult = databaseBuildResult;
        BuildRequestType = buildRequestType;
        NextGenDatabaseVersion = nextGenDatabaseVersion;
    }

    public Guid BuildID { get; }
    public DatabaseBuildRequestType BuildRequestType { get; }
    public DatabaseBuildResult DatabaseBuildResult { get; }
    public int DatabaseID { get; }
    public long NextGenDatabaseVersion { get; }
    public string Subdomain { get; }
}
