/*
 * Downloads and unpacks a client update on a dedicated thread, reporting each stage through the
 * callback given to StartUpdateDownloadInBackgroundThread. A successful run reports downloading,
 * unzipping and complete in that order. A failed download URI lookup or any exception ends in
 * error. The callback is stored in a field and invoked on the worker thread, so a receiver that
 * touches UI state has to marshal the call itself.
 */
using CSharpFunctionalExtensions;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;

namespace Dorlavex.Sync.Client
{
    public class UpdateDownloaderService : IUpdateDownloaderService
    {
        private UpdateDownloadStateEventHandler _callback;
        private UpdateDownloadState _state;

        public UpdateDownloaderService(IServerVersionProvider serverVersionProvider)
        {
            ServerVersionProvider = serverVersionProvider;
        }

        private IServerVersionProvider ServerVersionProvider { get; }

        /// <summary>
        /// Records the state before notifying, so the field already holds the value the callback
        /// receives. DynamicInvoke calls the delegate through reflection.
        /// </summary>
        private void StateSet(UpdateDownloadState updateDownloadState)
        {
            _state = updateDownloadState;
            _callback.DynamicInvoke(_state);
        }

        public void StartUpdateDownloadInBackgroundThread(UpdateDownloadStateEventHandler callback)
        {
            _callback = callback;

            void DoWork()
            {
                try
                {
                    StateSet(UpdateDownloadState.downloading);
                    // The random name becomes a new folder of its own, so extraction lands beside
                    // only the downloaded zip, and that zip is then deleted.
                    var localFilename = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "SyncInstaller.zip");
                    var localFolder = Path.GetDirectoryName(localFilename);
                    Directory.CreateDirectory(localFolder);

                    // Result blocks the worker thread until the URI lookup finishes. Tap runs only
                    // for a successful result and TapError only for a failed one.
                    ServerVersionProvider.GetSyncClientDownloadUri().Result
                        .Tap(downloadUri =>
                        {
                            using (var myWebClient = new WebClient())
                            {
                                myWebClient.DownloadFile(downloadUri, localFilename);

                                StateSet(UpdateDownloadState.unzipping);
                                ZipFile.ExtractToDirectory(localFilename, localFolder);
                                File.Delete(localFilename);

                                // Starts the extracted folder itself with Process.Start, not a
                                // file inside it.
                                System.Diagnostics.Process.Start(localFolder);

                                StateSet(UpdateDownloadState.complete);
                            }
                        })
                        .TapError(error => { StateSet(UpdateDownloadState.error); });
                }
                catch (Exception)
                {
                    StateSet(UpdateDownloadState.error);
                }
            }

            var downloaderThread = new Thread(DoWork);
            downloaderThread.Start();
        }
    }
}
