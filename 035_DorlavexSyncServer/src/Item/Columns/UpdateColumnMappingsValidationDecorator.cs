/*
 * Wraps the real column-mapping handler with validation. Each injected validator runs in turn, and
 * the first one that returns any message aborts with a NotValidException carrying a report for the
 * item. The wrapped handler therefore runs only when every validator returns an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Validation;
using Shared.CQS;
using Shared.Exceptions;


namespace Dorlavex.Sync.Server.Item.Columns
{
    public class UpdateColumnMappingsValidationDecorator : ICommandHandler<UpdateColumnMappingsCommand>
    {
        public UpdateColumnMappingsValidationDecorator(ICommandHandler<UpdateColumnMappingsCommand> decoratee, IEnumerable<ICommandValidator<UpdateColumnMappingsCommand>> validators)
        {
            Decoratee = decoratee;
            Validators = validators;
        }

        private ICommandHandler<UpdateColumnMappingsCommand> Decoratee { get; }

        private IEnumerable<ICommandValidator<UpdateColumnMappingsCommand>> Validators { get; }

        public void Handle(UpdateColumnMappingsCommand command)
        {
            foreach (var validator in Validators)
            {
                var messages = validator.ValidateAndReturnMessages(command);
                if (messages.Any())
                {
                    // Later validators are not run, so the report holds only this validator's
                    // messages, and the injection order decides which reasons are shown.
                    throw new NotValidException(new Report("Item"
                                                                , command.ItemID.ToString()
                                                                , messages));
                }
            }

            Decoratee.Handle(command);
        }
    }
}
