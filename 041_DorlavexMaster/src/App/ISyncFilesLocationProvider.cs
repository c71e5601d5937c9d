namespace Dorlavex.Master.App;

/// <summary>Provides the file location for sync files.</summary>
public interface ISyncFilesLocationProvider
{
    /// <summary>Returns the file location for sync files.</summary>
    /// <returns>File location to use for sync files.</returns>
    string GetSyncFilesLocation();
}
