/*
 * Event message published when a database build begins. It is keyed by subdomain, database ID and
 * build GUID.
 */
using Dorlavex.Master.Models.Project;
using Shared.EventBus;
using System;

namespace Dorlavex.Master.Events;

public class DatabaseBuildStartedEvent : IEvent
{
    public DatabaseBuildStartedEvent(string subdomain, int databaseID, Guid buildID, int designVersion, Project project, long nextGenDatabaseVersion)
    {
        Subdomain = subdomain;
        DatabaseID = databaseID;
        BuildID = buildID;
        DesignVersion = designVersion;
        Project = project;
        NextGenDatabaseVersion = nextGenDatabaseVersion;
    }

    public Guid BuildID { get; }
    public int DatabaseID { get; }

    /// <summary>
    /// Unlike the IDs, the design version, next-gen version and project can be reassigned by
    /// handlers after the event is constructed.
    /// </summary>
    public int DesignVersion { get; set; }

    public long NextGenDatabaseVersion { get; set; }

    public Project Project { get; set; }
    public string Subdomain { get; }
}
