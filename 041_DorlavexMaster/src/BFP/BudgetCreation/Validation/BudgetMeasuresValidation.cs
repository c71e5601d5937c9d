/*
 * Checks that every measure named in a budget exists by title in the latest project, in the same
 * way as the dimension check.
 */
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Models.Project;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BFP.BudgetCreation.Validation
{
    internal class BudgetMeasuresValidation : IValidation
    {
        public BudgetMeasuresValidation(Budget budget, Project latestVersionProject)
        {
            Budget = budget;
            LatestVersionProject = latestVersionProject;
        }
        private Budget Budget { get; }
        private Project LatestVersionProject { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            var budgetMeasureNames = Budget.Measures.Select(bm => bm.Name);
            var projectMeasureNames = LatestVersionProject.Measures.Select(m => m.Title);
            // The check uses yield return, so it runs only when the messages are enumerated; for
            // example, measures [Sales, Cost] with only Sales in the project give one message.
            if (budgetMeasureNames.Intersect(projectMeasureNames).Count() < Budget.Measures.Count())
            {
                yield return new Message("Measures", "ONE_OR_MORE_MEASURES_DO_NOT_EXIST_IN_THE_LATEST_PROJECT_VERSION");
            }
        }
    }
}
