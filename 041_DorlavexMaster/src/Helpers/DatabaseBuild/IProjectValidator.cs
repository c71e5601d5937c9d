using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Services.DatabaseBuild;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IProjectValidator
    {
        /// <summary>
        /// Calls all the validations methods on the <see cref="Project"/> passed in.
        /// </summary>
        /// <param name="project">the <see cref="Project"/> to inspect.</param>
        /// <returns>the result of the validation.</returns>
        ValidateResponse Validate(Project project);

        /// <summary>
        /// Returns the repaired project. The isFinance flag changes which repairs apply.
        /// </summary>
        Project GetRepairedProject(Project project, bool isFinance);

        /// <summary>
        /// Checks the <see cref="Project"/> passed in for issues and fixes them.
        /// </summary>
        /// <param name="project">The <see cref="Project"/> too repair.</param>
        /// <returns>Indicates if any repairs were made and does need to be re-saved.</returns>
        bool Repair(Project project, bool isFinance);
    }
}
