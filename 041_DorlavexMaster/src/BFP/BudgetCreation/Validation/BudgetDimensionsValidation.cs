/*
 * Checks that every dimension named in a budget exists by title in the latest project, and yields
 * one message when any is missing.
 */
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Models.Project;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BFP.BudgetCreation.Validation
{
    internal class BudgetDimensionsValidation : IValidation
    {
        public BudgetDimensionsValidation(Budget budget, Project latestVersionProject)
        {
            Budget = budget;
            LatestVersionProject = latestVersionProject;
        }
        private Budget Budget { get; }
        private Project LatestVersionProject { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            var budgetDimensionNames = Budget.Dimensions.Select(bd => bd.Name);
            var projectDimensionNames = LatestVersionProject.Dimensions.Select(d => d.Title);
            // Intersect returns distinct names. For example, budget [Region, Product] against
            // project [Region] gives 1 < 2, so the message is yielded; a name listed twice in the
            // budget also trips the check.
            if (budgetDimensionNames.Intersect(projectDimensionNames).Count() < Budget.Dimensions.Count())
            {
                yield return new Message("Dimensions", "ONE_OR_MORE_DIMENSIONS_DO_NOT_EXIST_IN_THE_LATEST_PROJECT_VERSION");
            }
        }
    }
}
