/*
 * Validates a sync start command before handing it to the wrapped handler. If the validator
 * returns any message, it throws NotValidException and the wrapped handler never runs. An empty
 * message list lets the command through unchanged.
 */
using System.Linq;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Sync.Server.Source.SyncStart
{
    public class SourceSyncStartCommandValidationDecorator: ICommandHandler<SourceSyncStartCommand>
    {
        public SourceSyncStartCommandValidationDecorator(ICommandHandler<SourceSyncStartCommand> decoratee, ICommandValidator<SourceSyncStartCommand> sourceSyncStartCommandValidator)
        {
            Decoratee = decoratee;
            SourceSyncStartCommandValidator = sourceSyncStartCommandValidator;
        }

        private ICommandHandler<SourceSyncStartCommand> Decoratee { get; }

        private ICommandValidator<SourceSyncStartCommand> SourceSyncStartCommandValidator { get; }

        public void Handle(SourceSyncStartCommand command)
        {            
            var messages = SourceSyncStartCommandValidator.ValidateAndReturnMessages(command);

            if (messages.Any())
            {
                // The report names the entity "Source" and gives the numeric source ID as a
                // string, for example "42".
                throw new NotValidException(new Report("Source", command.SourceID.ToString(), messages));
            }

            Decoratee.Handle(command);
        }
    }
}
