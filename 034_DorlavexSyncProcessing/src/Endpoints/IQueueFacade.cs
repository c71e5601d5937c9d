/*
 * Puts item and source processing on the queues as part of an IUnitOfWork, with each enqueue
 * returning a long. It also requeues a task that can't be processed yet, given an
 * UnableToProcessReason and a RequeueReason. One source overload, like both requeue methods, also
 * takes the ConsumeContext of the message being handled.
 */
using System.Threading;
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Server.UploadSession;
using Shared.Transactions;

namespace Dorlavex.Sync.Processing.Endpoints
{
    public interface IQueueFacade
    {
        Task<long> EnqueueItemProcessing(EFItemUploadSession uploadSession, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default);
        Task<long> EnqueueSourceProcessing(EFUploadSession uploadSession, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default);
        Task<long> EnqueueSourceProcessing(EFUploadSession uploadSession, IUnitOfWork unitOfWork, ConsumeContext consumeContext, CancellationToken cancellationToken = default);
        Task RequeueSourceProcessing(IUnitOfWork unitOfWork, EFSourceProcessingTask sourceProcessingTask, Contracts.UnableToProcessReason unableToProcessReason, RequeueReason reasonMessage, ConsumeContext consumeContext);
        Task RequeueItemProcessing(IUnitOfWork unitOfWork, EFItemProcessingTask itemProcessingTask, Contracts.UnableToProcessReason unableToProcessReason, RequeueReason reasonMessage, ConsumeContext consumeContext);
    }
}
