/*
 * Reports which optional licensed modules are available.
 */
namespace Dorlavex.Query
{
    public interface IModules
    {
        bool BudgetingAndForecasting { get; }
        bool FinancialStatements { get; }
    }
}
