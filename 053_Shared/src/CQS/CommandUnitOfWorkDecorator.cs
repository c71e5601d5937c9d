/*
 * Wraps a command handler so that each command it handles is followed by one SaveChanges on the
 * injected context; an exception from the wrapped handler skips the save.
 */
using Shared.EF.Context;

namespace Shared.CQS
{
    public class CommandUnitOfWorkDecorator<TCommand, TDbContext> : ICommandHandler<TCommand> where TDbContext : IDbContext
    {
        public CommandUnitOfWorkDecorator(TDbContext dbContext, ICommandHandler<TCommand> decoratee)
        {
            DbContext = dbContext;
            Decoratee = decoratee;
        }
        
        private TDbContext DbContext { get; }
        private ICommandHandler<TCommand> Decoratee { get; }

        public void Handle(TCommand command)
        {
            Decoratee.Handle(command);
            DbContext.SaveChanges();
        }
    }
}
