/*
 * The project's streams are inspected. When the licence flag is true, Cash Flow also receives the
 * Balance Sheet and Profit and Loss data items.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class AddCashFlowStreamCommand
    {
        internal IProject Project { get; set; }
        internal bool FinancialStatementsLicence { get; set; }
    }
}
