/*
 * Wraps a query handler whose query carries a source log ID, checking read access to that log's
 * source before passing the query on; when the check throws, the wrapped handler never runs and
 * the exception reaches the caller.
 */
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Shared.CQS;
using Shared.ContextHelpers;
using Dorlavex.Sync.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.SourceLog
{
    internal class SourceLogQueryAuthorisationDecorator<TQuery, TResponse> : IQueryHandler<TQuery, TResponse>
        where TQuery : IQueryWithSourceLogID<TResponse>
    {
        public SourceLogQueryAuthorisationDecorator(ISyncEntities syncEntities, ISingleSourceAuthoriser singleSourceAuthoriser,
            IQueryHandler<TQuery, TResponse> decorated)
        {
            SyncEntities = syncEntities;
            SingleSourceAuthoriser = singleSourceAuthoriser;
            Decorated = decorated;
        }

        private ISyncEntities SyncEntities { get; }
        private IQueryHandler<TQuery, TResponse> Decorated { get; }
        private ISingleSourceAuthoriser SingleSourceAuthoriser { get; }

        public TResponse Handle(TQuery query)
        {
            ThrowIfUserDoesNotHaveAccessToSource(query);
            return Decorated.Handle(query);
        }

        private void ThrowIfUserDoesNotHaveAccessToSource(TQuery query)
        {
            // The log is loaded only to reach its Source, which
            // SingleSourceAuthoriser.AuthoriseRead passes for owners, sync admins and upload users
            // on ownerless upload sources, and otherwise rejects with NotAuthorisedException.
            var sourceLog = SyncEntities.EFSourceLogs.FindOrThrowNotFound(query.SourceLogID);
            SingleSourceAuthoriser.AuthoriseRead(sourceLog.Source);
        }
    }
}
