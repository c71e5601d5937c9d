using System.Threading;
using System.Threading.Tasks;
using MassTransit;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Server.UploadSession;
using Shared.Transactions;

namespace Dorlavex.Sync.Processing.Endpoints
{
	/// <summary>
	/// Puts item and source processing tasks on their queues, first time or again.
	/// </summary>
	public interface IQueueFacade
	{
		Task<long> EnqueueItemProcessing(EFItemUploadSession itemUploadSession, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default);

		Task<long> EnqueueSourceProcessing(EFUploadSession uploadSession, IUnitOfWork unitOfWork, CancellationToken cancellationToken = default);

		Task<long> EnqueueSourceProcessing(EFUploadSession uploadSession, IUnitOfWork unitOfWork, ConsumeContext consumeContext, CancellationToken cancellationToken);

		Task RequeueItemProcessing(IUnitOfWork unitOfWork, EFItemProcessingTask itemProcessingTask, UnableToProcessReason unableToProcessReason, RequeueReason reasonMessage, ConsumeContext consumeContext);

		Task RequeueSourceProcessing(IUnitOfWork unitOfWork, EFSourceProcessingTask sourceProcessingTask, UnableToProcessReason unableToProcessReason, RequeueReason reasonMessage, ConsumeContext consumeContext);
	}
}
