namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// The kinds of sync source, by the names stored in a source's Type: Standard sources are synced
    /// by a client, InternalManaged ones are made and filled by the application (e.g. groupings).
    /// </summary>
    public enum SourceType
    {
        Standard,
        InternalManaged
    }
}
