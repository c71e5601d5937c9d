using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Databases.Edit.Dto;
using Dorlavex.Master.Databases.Edit.Values;

using static CSharpFunctionalExtensions.Result;

namespace Dorlavex.Master.Databases.Edit.Mappers
{
    /// <summary>
    /// Turns a command dictionary holding "elementType" and "ordering" (the element global ids in
    /// their new order) into a reorder command.
    /// </summary>
    public static class ReorderCommandMapper
    {
        public static Result<IEditCommand> Map(EditCommandDto commandDto)
        {
            var elementTypeResult = commandDto.GetString("elementType")
                .MapTry(ElementType.From);
            // The ids are parsed here, so a malformed id fails the mapping rather than the edit.
            var orderingResult = commandDto.GetStrings("ordering")
                .MapTry(globalIds => (IEnumerable<Guid>)globalIds.Select(Guid.Parse).ToList());

            var results = ResultErrors.From(elementTypeResult, orderingResult);
            if (results.IsEmpty)
            {
                return Success<IEditCommand>(new ReorderCommand(orderingResult.Value, elementTypeResult.Value));
            }

            return Failure<IEditCommand>(
                results.InvalidStateMessage("Reorder command"));
        }
    }
}
