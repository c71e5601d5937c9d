/*
 * Wraps a SetOwnersCommand handler so that validation runs first. The validator's messages are
 * collected; if there are any, a NotValidException is raised and the wrapped handler never runs.
 * Otherwise the command is passed on unchanged.
 */
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts.SyncSource.SetOwners
{
    internal class SetOwnersCommandValidationDecorator : ICommandHandler<SetOwnersCommand>
    {
        public SetOwnersCommandValidationDecorator(ICommandHandler<SetOwnersCommand> decoratee,
            ICommandValidator<SetOwnersCommand> setOwnersCommandValidator)
        {
            Decoratee = decoratee;
            SetOwnersCommandValidator = setOwnersCommandValidator;
        }

        private ICommandHandler<SetOwnersCommand> Decoratee { get; }
        private ICommandValidator<SetOwnersCommand> SetOwnersCommandValidator { get; }

        public void Handle(SetOwnersCommand command)
        {
            var validationMessages = SetOwnersCommandValidator.ValidateAndReturnMessages(command);

            if (validationMessages.Any())
            {
                // The report is keyed by "Source" and the source ID as text, so every message for
                // this command is tied to that one source.
                throw new NotValidException(new Report("Source", command.SourceID.ToString(), validationMessages));
            }

            // Only reached when validation produced no messages.
            Decoratee.Handle(command);
        }
    }
}
