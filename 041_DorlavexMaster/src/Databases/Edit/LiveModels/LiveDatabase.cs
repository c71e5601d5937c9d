/*
 * Gives edit code one entry point to a live database: stream, measure and dimension views over a
 * single shared SQL connection, setters for two stored options, and transaction control. Callers
 * start a transaction, make changes, then commit or dispose it, and disposing the object releases
 * the connection.
 */
using System;
using Dorlavex.Database;
using Dorlavex.Database.Options;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit.LiveModels;

public class LiveDatabase : ILiveDatabase
{
    public LiveDatabase
    (
        IWrappedSqlConnection sqlConnection,
        IDatabaseOptionFacade<DateTime?> postBuildModifiedOn,
        IDatabaseOptionFacade<Project> projectVersion
    )
    {
        SqlConnection = sqlConnection;
        PostBuildModifiedOn = postBuildModifiedOn;
        ProjectVersion = projectVersion;
    }

    /// <summary>
    /// Each access builds a new wrapper, but all three share the one injected connection, so their
    /// work falls inside whatever transaction that connection has open.
    /// </summary>
    public ILiveStreams Streams => new LiveStreams(SqlConnection);
    public ILiveMeasures Measures => new LiveMeasures(SqlConnection);
    public ILiveDimensions Dimensions => new LiveDimensions(SqlConnection);

    private IWrappedSqlConnection SqlConnection { get; }
    private IDatabaseOptionFacade<DateTime?> PostBuildModifiedOn { get; }
    private IDatabaseOptionFacade<Project> ProjectVersion { get; }

    public void SetPostBuildModifiedOn(DateTime dateTime)
    {
        PostBuildModifiedOn.SetValue(dateTime);
    }

    public void SetProjectVersion(Project design)
    {
        ProjectVersion.SetValue(design);
    }

    public void StartNewTransaction()
    {
        SqlConnection.StartNewTransaction();
    }

    public void CommitTransaction()
    {
        SqlConnection.CommitTransaction(false);
    }
    
    public void DisposeTransaction()
    {
        SqlConnection.DisposeTransaction();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    // declaring the method virtual is just a convention
    protected virtual void Dispose(bool disposing)
    {
        // The connection is released only on an explicit Dispose call, and the null check
        // tolerates a missing connection.
        if (disposing)
            SqlConnection?.Dispose();
    }
}
