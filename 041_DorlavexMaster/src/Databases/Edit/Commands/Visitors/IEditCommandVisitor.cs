/*
 * Declares one Visit overload per edit command type, each taking a context chosen by the caller
 * and returning follow-up commands or a failure.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Databases.Edit.Commands.Visitors
{
    /// <summary>
    /// U is contravariant, so a visitor over a base context type also serves where a derived
    /// context type is expected.
    /// </summary>
    public interface IEditCommandVisitor<in U>
    {
        Result<IEnumerable<IEditCommand>> Visit(ReorderCommand command, U context);
        Result<IEnumerable<IEditCommand>> Visit(RenameDimensionCommand command, U context);
        Result<IEnumerable<IEditCommand>> Visit(RenameStreamCommand command, U context);
        Result<IEnumerable<IEditCommand>> Visit(RenamePropertyCommand command, U context);
        Result<IEnumerable<IEditCommand>> Visit(RenameMeasureCommand command, U context);
        Result<IEnumerable<IEditCommand>> Visit(UpdateMeasureCalculationCommand command, U context);
    }
}
