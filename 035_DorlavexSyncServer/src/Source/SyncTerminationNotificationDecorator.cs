/*
 * After the wrapped termination handler succeeds, reads the source and its session log and
 * publishes a SyncSourceSyncEndedEvent on the event bus. The event carries the subdomain (the
 * default when none is set) and the source's ID, name and current status. It also carries the
 * log's ID and the command's IsAdhoc flag. If the wrapped handler throws, no event is sent.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Events;
using Shared.CQS;
using Shared.EventBus;
using System.Data.Entity;

namespace Dorlavex.Sync.Server.Source
{
    public class SyncTerminationNotificationDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : ISourceSessionTerminationCommand
    {
        public SyncTerminationNotificationDecorator(
            ICommandHandler<TCommand> decoratee,
            IDbSet<EFSource> sources,
            ISessionLogReadOnlyRepository<EFSourceLog> sourceLogReadOnlyRepository,
            Maybe<Subdomain> subdomain,
            IEventBus eventBus)
        {
            Decoratee = decoratee;
            Sources = sources;
            SourceLogReadOnlyRepository = sourceLogReadOnlyRepository;
            Subdomain = subdomain;
            EventBus = eventBus;
        }

        private ICommandHandler<TCommand> Decoratee { get; }

        private IDbSet<EFSource> Sources { get; }

        private ISessionLogReadOnlyRepository<EFSourceLog> SourceLogReadOnlyRepository { get; }

        private Maybe<Subdomain> Subdomain { get; }

        private IEventBus EventBus { get; }

        public void Handle(TCommand command)
        {
            Decoratee.Handle(command);

            var sourceID = command.SourceID;

            // The status read here is whatever the wrapped handler left on the source.
            var source = Sources.Find(sourceID);

            // Uses the given SourceLogID if set, otherwise the latest log for the source.
            var sourceLog = SourceLogReadOnlyRepository.GetSpecifiedLogOrGetLatest(command.SourceLogID, sourceID);

            EventBus.Notify(
                new SyncSourceSyncEndedEvent(
                    Subdomain.GetValueOrDefault(),
                    source.ID,
                    source.Name,
                    source.Status,
                    sourceLog.ID,
                    null,
                    command.IsAdhoc)
            );
        }
    }
}
