/*
 * Loads and saves a database's design, held as a Project. GetLatestDesign first checks that the
 * database exists, then fetches its newest project and passes it through the validator's repair
 * step before returning it. SaveDesign validates the project and stores it as a new system
 * version, stamped with the current user's ID and name, only when validation passes. Exceptions
 * from the provider and from the save are caught and returned as failed Results rather than
 * thrown.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.Validation;
using System.Collections.Generic;

namespace Dorlavex.Master.Databases.Design
{
    class DesignRepository : IDesignRepository
    {
        private readonly IProjectProvider _projectProvider;
        private readonly IDatabaseProjectService _projectService;
        private readonly IProjectValidator _projectValidator;
        private readonly IUserIdentifierProvider _userProvider;
        private readonly IDatabaseRepository _databaseRepository;

        public DesignRepository(IDatabaseRepository databaseRepository, IProjectProvider projectProvider, IDatabaseProjectService projectService, IProjectValidator projectValidator, IUserIdentifierProvider userProvider)
        {
            _databaseRepository = databaseRepository;
            _projectProvider = projectProvider;
            _projectService = projectService;
            _projectValidator = projectValidator;
            _userProvider = userProvider;
        }

        public Result<Project> GetLatestDesign(DatabaseId databaseId)
        {
            // The database is looked up before the project, so an unknown ID fails with a
            // NOT_FOUND message keyed by the parameter name and never reaches the project
            // provider.
            var database = _databaseRepository.GetByID(databaseId.Value);
            if (database == null)
            {
                return Result.Failure<Project>(new Message(nameof(databaseId), "NOT_FOUND").ToString());
            }

            // Result.Try turns any exception, whether from the provider or from the cast to
            // Project, into a failure. The exception's own text is then replaced below by a fixed
            // "not designed" message.
            var project = Result.Try(() => (Project)_projectProvider.GetLatestProjectForDatabase(databaseId.Value));
            if (project.IsFailure)
            {
                return Result.Failure<Project>($"Database '{database.Name}' is not designed.");
            }

            // The repair depends on the database's IsFinance flag, so the same stored project can
            // come back differently for finance databases.
            return Result.Success(_projectValidator.GetRepairedProject(project.Value, database.IsFinance));
        }

        public Result SaveDesign(DatabaseId databaseId, Project project, string changeReason)
        {
            var validateResponse = _projectValidator.Validate(project);
            var user = _userProvider.UserIdentifier;

            // SuccessIf carries the validator's error message on failure, and Bind skips the save
            // entirely in that case. An exception thrown during the save becomes a failed Result,
            // and an empty list is passed as the fifth argument.
            return Result.SuccessIf(validateResponse.IsValidDesign, validateResponse.InvalidDesignErrorMessage)
                .Bind(() => Result.Try(() => { _projectService.SaveSystemVersion(databaseId.Value, project, changeReason, new List<object>(), user.ID, user.Username); }));
        }
    }
}
