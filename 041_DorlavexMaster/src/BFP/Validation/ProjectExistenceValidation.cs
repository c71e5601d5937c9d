/*
 * Reports a single message when no latest designer project was found for the database; a present
 * project yields nothing.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models.Project;
using Shared.Validation;

namespace Dorlavex.Master.BFP.Validation
{
    internal class ProjectExistenceValidation : IValidation
    {
        public ProjectExistenceValidation(int databaseID, Project latestVersionProject)
        {
            DatabaseID = databaseID;
            LatestVersionProject = latestVersionProject;
        }

        private int DatabaseID { get; }

        private Project LatestVersionProject { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // Only null is checked; the project's contents are not inspected.
            if (LatestVersionProject == null)
            {
                yield return new Message("DatabaseID", "NO_DESIGNER_PROJECT_CAN_BE_FOUND_FOR_THIS_DATABASE");
            }
        }
    }
}
