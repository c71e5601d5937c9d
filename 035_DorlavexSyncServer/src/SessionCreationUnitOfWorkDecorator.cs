/*
 * Runs a command through a unit-of-work decorator over the sync entities, then clears the session
 * log cache so later latest-log reads query the database again. If the command throws, the cache
 * is not cleared.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;
using Shared.CQS;

namespace Dorlavex.Sync.Server;

public class SessionCreationUnitOfWorkDecorator<TCommand, TSessionLog>(
    ICommandHandler<TCommand> decoratee,
    ISessionLogCache<TSessionLog> sessionLogCache,
    ISyncEntities syncEntities)
        : ICommandHandler<TCommand>
        where TSessionLog : class
{
    private ISessionLogCache<TSessionLog> SessionLogCache { get; } = sessionLogCache;

    private CommandUnitOfWorkDecorator<TCommand, ISyncEntities> CommandUnitOfWorkDecorator { get; } =
        new(syncEntities, decoratee);

    public void Handle(TCommand command)
    {
        CommandUnitOfWorkDecorator.Handle(command);
        SessionLogCache.Invalidate();
    }
}
