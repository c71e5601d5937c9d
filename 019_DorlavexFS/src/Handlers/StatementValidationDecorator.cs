/*
 * Validates a statement before a create-statement command reaches the wrapped handler. Other
 * statements of the same database are loaded and mapped as the comparison set. A top-level
 * dimension validator factory, built from the command's database dimension names and the account's
 * child dimension names, is passed in as the only external factory. StatementValidatorFactory
 * combines these into one validator, and any message it returns stops the command with a
 * NotValidException.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Dorlavex.FS.Validation.External;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.FS.Handlers
{
    internal class StatementValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : ICreateStatementCommandWithValidationDependencies
    {
        private ISingularModelValidatorFactory<Statement> StatementValidatorFactory { get; } = new StatementValidatorFactory();

        public StatementValidationDecorator(ICommandHandler<TCommand> decorated, DbSet<EFStatement> dbSetStatement, IMapper mapper)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private DbSet<EFStatement> DbSetStatement { get; }

        private ICommandHandler<TCommand> Decorated { get; }

        private IMapper Mapper { get; }

        public void Handle(TCommand command)
        {
            Validate(command.Statement, command.DatabaseDimensionNames, command.ChildDimensionNamesOfAccount);
            Decorated.Handle(command);
        }

        private void Validate(Statement statement, IEnumerable<string> databaseDimensionNames, IEnumerable<string> childDimensionNamesOfAccount)
        {
            // The database is taken from the statement model itself, and the statement's own ID is
            // left out so that an existing statement is not compared with its stored row.
            var existingStatements = Mapper.Map<List<Statement>>(DbSetStatement.Where(s => s.ID != statement.ID && s.DatabaseID == statement.DatabaseID).ToList());
            var topLevelDimensionExternalValidator = new StatementTopLevelDimensionValidatorFactory(databaseDimensionNames, childDimensionNamesOfAccount);

            // The external list holds just the dimension factory.
            var messages = StatementValidatorFactory.CreateValidator(existingStatements, new ISingularModelValidatorFactory<Statement>[] { topLevelDimensionExternalValidator }).ValidateAndReturnMessages(statement);

            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }
    }
}
