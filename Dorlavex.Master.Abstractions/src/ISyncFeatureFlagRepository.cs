namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The sync feature flags in force for the current user.
    /// </summary>
    public interface ISyncFeatureFlagRepository
    {
        bool Feature_IncrementalByKeyIndexing { get; }

        bool Feature_PartFileVersioning { get; }
    }
}
