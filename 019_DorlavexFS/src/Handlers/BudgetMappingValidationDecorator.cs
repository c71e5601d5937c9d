/*
 * Wraps a budget mapping command handler and checks the command's mapping before the wrapped
 * handler runs. It loads the other mappings stored for the command's database, maps them from
 * entities to models, and gives them to a validator from BudgetMappingValidatorFactory. If the
 * validator returns any message, a NotValidException is thrown and the wrapped handler is never
 * called.
 */
using AutoMapper;

using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers
{
    public class BudgetMappingValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : IBudgetMappingMutationCommand
    {
        private ICommandHandler<TCommand> _decorated;
        private DbSet<EFBudgetMapping> _dbBudgetMappings;
        private DbSet<EFBudgetMappingStatisticalStream> _dbBudgetMappingStatisticalStreams;
        /// <summary>
        /// One factory is created per decorator instance; each Validate call asks it for a fresh
        /// validator built around that call's set of existing mappings.
        /// </summary>
        private ISingularModelValidatorFactory<BudgetMapping> BudgetMappingValidatorFactory { get; } = new BudgetMappingValidatorFactory();
        public BudgetMappingValidationDecorator(ICommandHandler<TCommand> decorated,
            DbSet<EFBudgetMapping> dbBudgetMappings,
            DbSet<EFBudgetMappingStatisticalStream> dbBudgetMappingStatisticalStreams,
            IMapper mapper)
        {
            _decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            _dbBudgetMappings = dbBudgetMappings ?? throw new ArgumentNullException(nameof(dbBudgetMappings));
            _dbBudgetMappingStatisticalStreams = dbBudgetMappingStatisticalStreams ?? throw new ArgumentNullException(nameof(dbBudgetMappingStatisticalStreams));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private IMapper _mapper { get; }

        /// <summary>
        /// Validation comes first, so a failing command throws before the wrapped handler can write
        /// anything.
        /// </summary>
        public void Handle(TCommand command)
        {
            Validate(command.BudgetMapping, command.DatabaseID);

            _decorated.Handle(command);
        }

        private void Validate(BudgetMapping budgetMapping, int databaseID)
        {
            // The mapping's own ID is left out, so an update is not compared against its stored
            // copy; for example, editing mapping 5 in database 2 checks it only against the other
            // mappings of database 2. ToList runs the query before AutoMapper maps the rows.
            List<BudgetMapping> allBudgetMappings = _mapper.Map<List<BudgetMapping>>(_dbBudgetMappings.Where(bm => bm.ID != budgetMapping.ID && bm.DatabaseID == databaseID).ToList());
            var basicValidator = BudgetMappingValidatorFactory.CreateValidator(allBudgetMappings);
            var validationMessages = basicValidator.ValidateAndReturnMessages(budgetMapping);

            if (validationMessages.Any())
            {
                // All messages are returned together in a single report rather than stopping at
                // the first one.
                throw new NotValidException(new Shared.Validation.Report(null, null, validationMessages));
            }
        }
    }
}
