using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.SyncSources;
using Dorlavex.Sync.Server.Services;
using Dorlavex.SharedModels.CustomActions;
using Shared.Logging.Logger;

namespace Dorlavex.Master.Helpers.CustomAction
{
    public class SyncAPI : ISyncAPI
    {
        public ISyncItemsAPI Items { get; }

        public ISyncSourcesAPI Sources { get; }

        internal MasterContext MasterContext { get; }

        public SyncLogSeverities LogSeverities { get; } = new SyncLogSeverities();

        internal IDirectUploadProcessor DirectUploadProcessor { get; }

        public SyncAPI(MasterContext masterContext, bool isAdHoc = false, bool willDataBeModifiedOutsideApi = false)
        {
            MasterContext = masterContext;
            // Both interim repositories wrap the same SyncEntities instance from the context.
            var interimItemRepository = new InterimItemRepository(MasterContext.SyncEntities);
            var interimSourceRepository = new InterimSourceRepository(MasterContext.SyncEntities, MasterContext.ObservableUserRepository);

            // Items and Sources share one interim source repository, so both see the same source
            // state.
            Items = new SyncItemsAPI(this, MasterContext.SyncSourceRepository, interimItemRepository, interimSourceRepository, willDataBeModifiedOutsideApi);
            Sources = new SyncSourcesAPI(this, interimSourceRepository, isAdHoc);
            // This constructor builds its own processor and repositories, unlike the overload
            // below, which takes them from the caller.
            DirectUploadProcessor = new DirectUploadProcessor(MasterContext, new InvalidValuesLogFileStreamWriterProvider(new NLogCurrentClassLoggerWrapper()));
        }

        /// <summary>
        /// Note: injecting dependency on DirectUploadProcessor is just a side effect while resolving the ambiguity between the ctor overloads.
        /// Currently if we created both ctor overloads, we cannot resolve the ambiguity by using AutoFac cuz both ctor overload has MasterContext variable.
        /// </summary>
        /// <param name="masterContext"></param>
        /// <param name="directUploadProcessor">Note: just a side effect while resolving the ambiguity between the ctor overloads</param>
        /// <param name="syncSourceRepository"></param>
        /// <param name="interimItemRepository"></param>
        /// <param name="interimSourceRepository"></param>
        /// <param name="isAdHoc"></param>
        /// <param name="willDataBeModifiedOutsideApi"></param>
        public SyncAPI(MasterContext masterContext, IDirectUploadProcessor directUploadProcessor, ISyncSourceRepository syncSourceRepository, IInterimItemRepository interimItemRepository, IInterimSourceRepository interimSourceRepository, bool isAdHoc = false, bool willDataBeModifiedOutsideApi = false)
        {
            MasterContext = masterContext;

            // The repositories given here are used as passed; MasterContext is only stored, not
            // used to build them.
            Items = new SyncItemsAPI(this, syncSourceRepository, interimItemRepository, interimSourceRepository, willDataBeModifiedOutsideApi);
            Sources = new SyncSourcesAPI(this, interimSourceRepository, isAdHoc);
            DirectUploadProcessor = directUploadProcessor;
        }

        /// <summary>
        /// Only Items is disposed; Sources, the upload processor and the context are left for their
        /// owners.
        /// </summary>
        public void Dispose()
        {
            Items?.Dispose();
        }
    }
}
