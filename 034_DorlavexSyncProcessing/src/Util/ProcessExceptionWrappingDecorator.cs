/*
 * Wraps a command handler so that any exception thrown by its Handle is rethrown as a
 * ProcessingHandlerException built from the original, giving callers a single exception type to
 * catch.
 */
using Dorlavex.Sync.Processing.Exceptions;
using Shared.CQS;
using System;

namespace Dorlavex.Sync.Processing.Util
{
    public class ProcessExceptionWrappingDecorator<TCommand> : ICommandHandler<TCommand>
    {
        public ProcessExceptionWrappingDecorator(ICommandHandler<TCommand> decoratee)
        {
            Decoratee = decoratee;
        }

        private ICommandHandler<TCommand> Decoratee { get; }

        public void Handle(TCommand command)
        {
            try
            {
                Decoratee.Handle(command);
            }
            catch (Exception e)
            {
                throw new ProcessingHandlerException(e);
            }
        }
    }
}
