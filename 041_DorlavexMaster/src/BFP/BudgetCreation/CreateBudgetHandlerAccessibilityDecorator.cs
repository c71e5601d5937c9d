/*
 * Runs the create-budget handler, then applies accessibility to the created budget for its
 * database. If the inner handler throws, no accessibility is applied.
 */
using Dorlavex.Master.BFP.Models;
using Shared.CQS;
using System;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    internal class CreateBudgetHandlerAccessibilityDecorator : ICommandHandler<CreateBudgetCommand>
    {
        private readonly ICommandHandler<CreateBudgetCommand> _commandHandler;
        private readonly IBudgetAccessibilityDecorator _decorator;

        public CreateBudgetHandlerAccessibilityDecorator(ICommandHandler<CreateBudgetCommand> commandHandler, IBudgetAccessibilityDecorator decorator)
        {
            // Both dependencies are required; a null one fails construction with
            // ArgumentNullException.
            _commandHandler = commandHandler ?? throw new ArgumentNullException(nameof(commandHandler));
            _decorator = decorator ?? throw new ArgumentNullException(nameof(decorator));
        }

        public void Handle(CreateBudgetCommand command)
        {
            _commandHandler.Handle(command);
            _decorator.DecorateBudgetWithAccessibility(command.Budget, command.DatabaseID);
        }
    }
}
