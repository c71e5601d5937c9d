/*
 * Validates a proposed budget name against reserved statement names on finance databases and
 * against the stream titles in the latest project.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.Master.Models.Project;
using Shared.Validation;

namespace Dorlavex.Master.BFP.Validation
{
    internal class BudgetNameValidation : IValidation
    {
        public BudgetNameValidation(string budgetName, Project latestVersionProject, bool isFinanceDatabase, int? existingBudgetID = null)
        {
            BudgetName = budgetName;
            LatestVersionProject = latestVersionProject;
            IsFinanceDatabase = isFinanceDatabase;
            ExistingBudgetID = existingBudgetID;
        }

        private int? ExistingBudgetID { get; set; }

        private string BudgetName { get; set; }

        private bool IsFinanceDatabase { get; set; }

        private Project LatestVersionProject { get; set; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // The two checks are exclusive, so at most one message is returned; a reserved name on
            // a finance database skips the duplicate check.
            if (IsFinanceDatabase && FinancialStatements.StandardStreamNames.Any(MatchesBudgetName))
            {
                yield return new Message("BudgetName", "STREAM_NAME_IS_RESERVED");
            }
            else if (LatestVersionProject.Streams.Any(stream => stream.ID != ExistingBudgetID && MatchesBudgetName(stream.Title)))
            {
                // The stream whose ID equals ExistingBudgetID is left out of the check, so
                // renaming a budget to its current title is not a clash.
                yield return new Message("BudgetName", "A_STREAM_WITH_THIS_BUDGET_NAME_ALREADY_EXISTS");
            }
        }

        private bool MatchesBudgetName(string streamTitle)
        {
            // Comparison ignores surrounding whitespace and case: " Forecast " matches "forecast".
            return streamTitle.Trim().ToLowerInvariant() == BudgetName.Trim().ToLowerInvariant();
        }
    }
}
