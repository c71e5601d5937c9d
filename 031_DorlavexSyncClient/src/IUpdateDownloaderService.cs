/*
 * Starts an update download on a background thread, reporting through the callback.
 */
namespace Dorlavex.Sync.Client
{
    public interface IUpdateDownloaderService
    {
        void StartUpdateDownloadInBackgroundThread(UpdateDownloadStateEventHandler callback);
    }
}
