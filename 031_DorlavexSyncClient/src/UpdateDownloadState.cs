namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Stages of the sync client's self-update download, reported to the UI in order.
    /// </summary>
    public enum UpdateDownloadState
    {
        downloading,
        unzipping,
        complete,
        error
    }

    public delegate void UpdateDownloadStateEventHandler(UpdateDownloadState state);
}
