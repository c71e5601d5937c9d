/*
 * Wraps a statement delete handler and checks the statement before the delete runs. It loads the
 * other statements of the same database, maps them from entities to models, and builds a validator
 * from DeleteStatementValidatorFactory around them. Any validation message causes a
 * NotValidException and the wrapped handler is not called.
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
    class DeleteStatementValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : IDeleteStatementCommand
    {
        private ISingularModelValidatorFactory<Statement> DeleteStatementValidatorFactory { get; } = new DeleteStatementValidatorFactory();

        public DeleteStatementValidationDecorator(ICommandHandler<TCommand> decorated,
            DbSet<EFStatement> dbSetStatement,
            IMapper mapper)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }
        private DbSet<EFStatement> DbSetStatement { get; }

        private ICommandHandler<TCommand> Decorated { get; }
        private IMapper Mapper { get; }

        /// <summary>
        /// Validate must run before Decorated.Handle; a throw here means the delete never reaches
        /// the wrapped handler.
        /// </summary>
        public void Handle(TCommand command)
        {
            Validate(command.Statement);

            Decorated.Handle(command);
        }

        private void Validate(Statement statement)
        {
            // The statement's own row is excluded by ID and the search is limited to the
            // statement's DatabaseID, so the validator sees only the sibling statements; ToList
            // runs the query before mapping.
            List<Statement> allStatements = Mapper.Map<List<Statement>>(DbSetStatement.Where(s => s.ID != statement.ID && s.DatabaseID == statement.DatabaseID).ToList());
            var validator = DeleteStatementValidatorFactory.CreateValidator(allStatements);
            var validationMessages = validator.ValidateAndReturnMessages(statement);

            if (validationMessages.Any())
            {
                throw new NotValidException(new Shared.Validation.Report(null, null, validationMessages));
            }
        }
    }
}
