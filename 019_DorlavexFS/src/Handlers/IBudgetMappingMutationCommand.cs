using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command that creates or changes a budget mapping of a database; validated by BudgetMappingValidationDecorator.
    /// </summary>
    public interface IBudgetMappingMutationCommand : ICommand
    {
        BudgetMapping BudgetMapping { get; }

        int DatabaseID { get; }
    }
}
