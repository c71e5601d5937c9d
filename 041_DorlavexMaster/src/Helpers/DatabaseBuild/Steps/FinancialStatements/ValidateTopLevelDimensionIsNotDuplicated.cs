using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'ValidateTopLevelDimensionIsNotDuplicated' command handler is responsible for stopping processing if the top level dimension that was determined was set to what already exists a dimension (other than the account dimension, which is a top level dimension for custom statements).
    /// </para>
    /// </summary>
    internal class ValidateTopLevelDimensionIsNotDuplicated : ICommandHandler<ValidateTopLevelDimensionIsNotDuplicatedCommand>
    {
        /// <summary>
        /// Blocks a top-level name that matches, ignoring case, any dimension title other than
        /// Account's children. Account itself is still in the list, so a top-level dimension named
        /// "Account" also throws.
        /// </summary>
        public void Handle(ValidateTopLevelDimensionIsNotDuplicatedCommand command)
        {
            if (ValidationUtilities.CaseInsensitiveContains(GetDimensionNamesToCheckAgainst(command.Project), command.TopLevelDimension))
            {
                string message = "The top level dimension '" + command.TopLevelDimension + "' for the custom statement already exists as a dimension";
                NotValidException exception = new NotValidException("Error", "Top Level Dimension Already Exists", message);
                command.Logger.Log(new LogEntry("ERROR", "Validation", message, exception: exception), true);
                throw exception;
            }
        }

        private IEnumerable<string> GetDimensionNamesToCheckAgainst(Project project)
        {
            var accountDimension = FinanceStatementsUtilities.GetAccountDimension(project);
            var accountDimensionChildren = accountDimension.ChildDimensions;

            // Uses reference equality on the child list, so only dimension objects actually in
            // Account's ChildDimensions are left out.
            return project.Dimensions.Where(dimension => !accountDimensionChildren.Contains(dimension)).Select(d => d.Title);
        }
    }
}
