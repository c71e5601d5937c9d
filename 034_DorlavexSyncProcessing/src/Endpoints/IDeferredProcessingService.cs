/*
 * Operations for deferred processing of items and sources. These cover checking for an open item
 * upload session, starting a source, and completing, ending, failing or cancelling work. The
 * completions and EndItem are asynchronous; the rest are synchronous.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Processing.Endpoints
{
    public interface IDeferredProcessingService
    {
        void ValidateItemUploadSessionExistsAndIsOpen(int itemID);
        void StartSource(int sourceID, int userID, SourceStartRequest request);
        Task CompleteItemUploadSession(int itemID);
        Task EndItem(int itemID, int? warningCount);
        void FailItem(int itemID, string message);
        Task CompleteSourceUploadSession(int sourceID);
        void FailSource(int sourceID, string message);
        void CancelSource(int sourceID, string message);
    }
}
