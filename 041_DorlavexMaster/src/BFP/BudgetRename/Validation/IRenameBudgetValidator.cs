/*
 * Validates a RenameBudgetCommand; the void return leaves the caller no result value.
 */
namespace Dorlavex.Master.BFP.BudgetRename.Validation
{
    public interface IRenameBudgetValidator
    {
        void ValidateAndThrow(RenameBudgetCommand renameBudgetCommand);
    }
}
