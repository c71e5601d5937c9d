/*
 * Checks the financial currency on a mutation command before the wrapped command handler runs. It
 * loads every stored currency except the one with the same ID, maps them to models and gives them
 * to FinancialCurrencyValidator as the set to compare against. Any message stops the command with
 * a NotValidException, so the inner handler only sees a currency that passed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.FS.Handlers
{
    public class FinancialCurrencyValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : IFinancialCurrencyMutationCommand
    {
        private readonly ICommandHandler<TCommand> _decorated;

        private DbSet<EFFinancialCurrency> DbSetFinancialCurrencies { get; }

        private IMapper Mapper { get; }

        public FinancialCurrencyValidationDecorator(ICommandHandler<TCommand> decorated, 
            DbSet<EFFinancialCurrency> dbSetFinancialCurrencies, IMapper mapper)
        {
            // All three dependencies are required, so a null fails when the decorator is built
            // rather than on the first command.
            _decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DbSetFinancialCurrencies = dbSetFinancialCurrencies ?? throw new ArgumentNullException(nameof(dbSetFinancialCurrencies));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public void Handle(TCommand command)
        {
            Validate(command.FinancialCurrency);
            _decorated.Handle(command);
        }

        private void Validate(Models.FinancialCurrency financialCurrency)
        {
            // The query has no database filter, so each call reads every stored currency except
            // this ID into memory.
            var existingFinancialCurrencies = Mapper.Map<List<Models.FinancialCurrency>>(DbSetFinancialCurrencies.Where(fc => fc.ID != financialCurrency.ID).ToList());

            List<Message> messages = new FinancialCurrencyValidator(existingFinancialCurrencies).ValidateAndReturnMessages(financialCurrency);

            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }
    }
}
