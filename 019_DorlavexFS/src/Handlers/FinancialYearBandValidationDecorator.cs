/*
 * Validates the year band on a mutation command with FinancialYearBandValidator. The wrapped
 * handler runs only when no messages come back; otherwise all of them are thrown together in one
 * NotValidException.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.FS.Handlers
{
    public class FinancialYearBandValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : IFinancialYearBandMutationCommand
    {
        private readonly ICommandHandler<TCommand> _decorated;

        public FinancialYearBandValidationDecorator(ICommandHandler<TCommand> decorated)
        {
            _decorated = decorated;
        }

        public void Handle(TCommand command)
        {
            Validate(command.FinancialYearBand);
            _decorated.Handle(command);
        }

        private void Validate(Models.FinancialYearBand financialYearBand)
        {
            // A new validator is built for each command, and unlike the currency check, no stored
            // rows are loaded here.
            List<Message> messages = new FinancialYearBandValidator().ValidateAndReturnMessages(financialYearBand);

            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }
    }
}
