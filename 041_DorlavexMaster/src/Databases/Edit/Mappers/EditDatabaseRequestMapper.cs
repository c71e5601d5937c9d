/*
 * Turns an edit request DTO and a database id into an EditDatabaseRequest. It validates the id,
 * the project version and every command, and gathers all their errors into one failure instead of
 * stopping at the first.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Dto;

namespace Dorlavex.Master.Databases.Edit.Mappers
{
    public static class EditDatabaseRequestMapper
    {
        public static Result<EditDatabaseRequest> Map(EditDatabaseRequestDto requestDto, int databaseId)
        {
            var databaseIdResult = Result.Try(() => DatabaseId.From(databaseId));
            var projectVersionResult = Result.Try(() => VersionNumber.From(requestDto.ProjectVersion));

            // ToList runs each command's ToModel exactly once. The same results are checked for
            // errors first and then read for their values.
            var commandModels = requestDto.Commands.Select(command => command.ToModel()).ToList();

            var results = ResultErrors
                .From(databaseIdResult, projectVersionResult)
                .Concat(commandModels);

            // Values are read only when no error was collected, because reading Value of a failed
            // Result throws.
            if (results.IsEmpty)
            {
                var id = databaseIdResult.Value;
                var version = projectVersionResult.Value;
                // This is a deferred Select over results already known to be successful, so
                // reading Value inside it cannot throw.
                var commands = commandModels.Select(result => result.Value);

                return new EditDatabaseRequest(id, version, commands);
            }

            return Result.Failure<EditDatabaseRequest>(
                results.InvalidStateMessage("Edit database request")
            );
        }
    }
}
