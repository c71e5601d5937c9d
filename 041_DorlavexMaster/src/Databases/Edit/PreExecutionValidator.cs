/*
 * Checks an edit request before it runs and returns the first failure in a fixed order: commands
 * present, database exists, database version current, project version latest, database available.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts;
using Shared.Models;
using Dorlavex.ETL.DatabaseDesigns;

namespace Dorlavex.Master.Databases.Edit;

public class PreExecutionValidator : IPreExecutionValidator
{
    public PreExecutionValidator(IDatabaseRepository databaseRepository, IVersionContext versionContext)
    {
        DatabaseRepository = databaseRepository;
        VersionContext = versionContext;
    }

    private IDatabaseRepository DatabaseRepository { get; }
    private IVersionContext VersionContext { get; }

    public Result Validate(EditDatabaseRequest request)
    {
        if (NoCommandsProvided(request))
            return Result.Failure("Cannot edit the database because no commands were provided.");
        // The database must exist before its latest version is looked up by id below.
        if (DatabaseDoesNotExist(request.DatabaseId))
            return Result.Failure(
                $"Cannot edit the database because database {request.DatabaseId} does not exist.");

        var latestProjectVersion = VersionContext.GetLatestForDatabase(request.DatabaseId.Value).Number;

        // For a latest version of 5, a database stored at version 4 fails here, and a request
        // carrying project version 4 fails at the next check.
        if (DatabaseVersionIsOutOfDate(request.DatabaseId, latestProjectVersion))
            return Result.Failure(
                $"Cannot edit the database because database {request.DatabaseId}'s version is out of date.");
        if (ProjectVersionIsNotLatest(request.ProjectVersion, latestProjectVersion))
            return Result.Failure("Cannot edit the database because the project version does not match the latest.");
        if (DatabaseIsUnavailable(request.DatabaseId))
            return Result.Failure(
                $"Cannot edit the database because database {request.DatabaseId} is unavailable.");
        return Result.Success();
    }

    private static bool NoCommandsProvided(EditDatabaseRequest request)
    {
        return !request.Commands.Any();
    }

    private bool DatabaseDoesNotExist(DatabaseId databaseId)
    {
        return !DatabaseRepository.DoesDatabaseExistByID(databaseId.Value);
    }

    private bool ProjectVersionIsNotLatest(VersionNumber projectVersion, int latestProjectVersion)
    {
        return projectVersion.Value != latestProjectVersion;
    }

    /// <summary>
    /// Any status other than Available blocks the edit.
    /// </summary>
    private bool DatabaseIsUnavailable(DatabaseId databaseId)
    {
        return DatabaseRepository.GetStatus(databaseId.Value) != DatabaseStatus.Available;
    }

    /// <summary>
    /// A database with no stored version id counts as out of date; a version equal to or above the
    /// latest passes.
    /// </summary>
    private bool DatabaseVersionIsOutOfDate(DatabaseId databaseId, int latestProjectVersion)
    {
        return DatabaseRepository
            .GetVersionID(databaseId.Value)
            .Map(version => version < latestProjectVersion)
            .GetValueOrDefault(true);
    }
}
