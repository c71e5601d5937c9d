/*
 * Converts a plain or typed Result into a visitor result that carries no commands, discarding any
 * success value and keeping the failure error.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using System.Collections.Generic;

namespace Dorlavex.Master.Databases.Edit.Commands.Visitors
{
    public static class VisitorResultExtensions
    {
        public static Result<IEnumerable<IEditCommand>> MapToEmptyCommands(this Result result)
        {
            return result.Map(Enumerable.Empty<IEditCommand>);
        }

        public static Result<IEnumerable<IEditCommand>> MapToEmptyCommands<T>(this Result<T> result)
        {
            return result.Map(_ => Enumerable.Empty<IEditCommand>());
        }
    }
}
