/*
 * Holds an incoming edit request for a database and converts it, via the mapper, into a
 * Result-wrapped domain model.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Edit.Mappers;

namespace Dorlavex.Master.Databases.Edit.Dto;

public record EditDatabaseRequestDto(int ProjectVersion, IEnumerable<EditCommandDto> Commands)
{
    public Result<EditDatabaseRequest> ToModel(int databaseId) => EditDatabaseRequestMapper.Map(this, databaseId);
}
