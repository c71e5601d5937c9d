/*
 * Event message asking for a database to be deleted, identified by build GUID and database ID.
 */
using Shared.EventBus;
using System;

namespace Dorlavex.Master.Events;

public class DatabaseDeleteEvent : IEvent
{
    public DatabaseDeleteEvent(Guid buildID, int databaseID)
    {
        BuildID = buildID;
        DatabaseID = databaseID;
    }

    /// <summary>
    /// Always returns an empty string; no subdomain is ever set.
    /// </summary>
    public string Subdomain { get { return ""; } }

    public Guid BuildID { get; }

    public int DatabaseID { get; }
}
