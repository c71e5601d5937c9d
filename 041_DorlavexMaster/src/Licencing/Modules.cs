/*
 * Flags for the two optional modules that a licence can enable.
 */
using Dorlavex.Query;

namespace Dorlavex.Master.Licencing;

public class Modules : IModules
{
    public bool BudgetingAndForecasting { get; set; }
    public bool FinancialStatements { get; set; }
}
