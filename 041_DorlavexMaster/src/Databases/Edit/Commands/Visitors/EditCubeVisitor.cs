/*
 * Applies edit commands directly to the live database held in the visitor context, with one Visit
 * overload per command type. Each handled command calls the matching collection on
 * context.LiveDatabase. Its result becomes an empty command list on success, and any failure is
 * kept.
 */
namespace Dorlavex.Master.Databases.Edit.Commands.Visitors
{
    using System;
    using CSharpFunctionalExtensions;
    using Dorlavex.Master.Databases.Edit.Commands.Visitors;
    using Dorlavex.Master.Databases.Edit.Values;
    using System.Collections.Generic;

    public class EditCubeVisitor : IEditCubeVisitor
    {
        public Result<IEnumerable<IEditCommand>> Visit(ReorderCommand command, EditCubeVisitorContext context)
        {
            // Reordering dispatches on the element type to the stream or measure collection and
            // passes the command's ordering on unchanged.
            if (command.ElementType == ElementType.Stream)
            {
                return context.LiveDatabase.Streams.Reorder(command.Ordering).MapToEmptyCommands();
            }

            if (command.ElementType == ElementType.Measure)
            {
                return context.LiveDatabase.Measures.Reorder(command.Ordering).MapToEmptyCommands();
            }

            throw new NotImplementedException();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenameDimensionCommand command, EditCubeVisitorContext context)
        {
            // Renames are addressed by the element's global id, not by its numeric id.
            return context.LiveDatabase.Dimensions.UpdateName(command.GlobalId, command.Name).MapToEmptyCommands();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenameStreamCommand command, EditCubeVisitorContext context)
        {
            return context.LiveDatabase.Streams.UpdateName(command.GlobalId, command.Name).MapToEmptyCommands();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenamePropertyCommand command, EditCubeVisitorContext context)
        {
            throw new NotImplementedException();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenameMeasureCommand command, EditCubeVisitorContext context)
        {
            return context.LiveDatabase.Measures.UpdateName(command.GlobalId, command.Name).MapToEmptyCommands();
        }

        public Result<IEnumerable<IEditCommand>> Visit(UpdateMeasureCalculationCommand command, EditCubeVisitorContext context)
        {
            // Calculation updates follow the same pattern and yield no follow-up commands.
            return context.LiveDatabase.Measures.UpdateCalculation(command.GlobalId, command.Calculation).MapToEmptyCommands();
        }
    }
}
