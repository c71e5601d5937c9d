/*
 * Checks a budget's period type against the latest project version and yields message keys instead
 * of throwing. It requires that project to have exactly one date field. It also requires the
 * chosen period name to be among the project's period names: the enum value's name for built-in
 * types, or CustomPeriodTypeName for Custom.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Models.Project;
using Shared.Validation;

namespace Dorlavex.Master.BFP.BudgetCreation.Validation
{
    internal class BudgetPeriodTypeValidation : IValidation
    {
        public BudgetPeriodTypeValidation(Budget budget, Project latestVersionProject)
        {
            Budget = budget;
            LatestVersionProject = latestVersionProject;
        }

        private Budget Budget { get; }
        private Project LatestVersionProject { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // As an iterator, this body runs only when the messages are enumerated, and every
            // failing check yields its own message rather than stopping at the first.
            if (LatestVersionProject.DateFields.Count() != 1)
            {
                yield return new Message(null, "LATEST_PROJECT_MUST_HAVE_EXACTLY_ONE_DATEFIELD");
            }

            var masterProjectPeriodTypes = LatestVersionProject.Periods.Select(p => p.name);

            if (Budget.PeriodType != BudgetPeriodType.Custom && !masterProjectPeriodTypes.Contains(Budget.PeriodType.ToString()))
            {
                yield return new Message("PeriodType", "NOMINATED_PERIOD_TYPE_IS_NOT_ENABLED_IN_THE_LATEST_PROJECT_VERSION");
            }

            // For Custom, the enum name is ignored, and only the free-text custom name must appear
            // among the project's period names.
            if (Budget.PeriodType == BudgetPeriodType.Custom && !masterProjectPeriodTypes.Contains(Budget.CustomPeriodTypeName))
            {
                yield return new Message("CustomPeriodTypeName", "NOMINATED_PERIOD_TYPE_IS_NOT_ENABLED_IN_THE_LATEST_PROJECT_VERSION");
            }
        }
    }
}
