/*
 * Applies edit commands to the design in the visitor context through injected stream, measure and
 * dimension services, mirroring EditCubeVisitor for the live database. Each handled command passes
 * context.Design and the command's global id and values to one service call. Every handled visit
 * except the measure rename wraps the service result with MapToEmptyCommands, so it returns an
 * empty command list on success.
 */
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using Dorlavex.Master.Databases.Edit.Values;

namespace Dorlavex.Master.Databases.Edit.Commands.Visitors
{
    public class EditDesignVisitor : IEditDesignVisitor
    {
        /// <summary>
        /// The services are set once in the constructor and shared by every Visit call.
        /// </summary>
        private IEditStreamsService EditStreamsService { get; }
        private IEditMeasuresService EditMeasuresService { get; }
        private IEditDimensionsService EditDimensionsService { get; }

        public EditDesignVisitor(IEditStreamsService editStreamsService, IEditMeasuresService editMeasuresService, IEditDimensionsService editDimensionsService)
        {
            EditStreamsService = editStreamsService;
            EditMeasuresService = editMeasuresService;
            EditDimensionsService = editDimensionsService;
        }

        public Result<IEnumerable<IEditCommand>> Visit(ReorderCommand command, EditDesignVisitorContext context)
        {
            if (command.ElementType == ElementType.Stream)
            {
                // Stream and measure orderings each go to their own service.
                return EditStreamsService.Reorder(context.Design, command.Ordering).MapToEmptyCommands();
            }

            if (command.ElementType == ElementType.Measure)
            {
                return EditMeasuresService.Reorder(context.Design, command.Ordering).MapToEmptyCommands();
            }

            throw new NotImplementedException();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenameDimensionCommand command, EditDesignVisitorContext context)
        {
            // Dimension renames go to the dimension service, which receives the design together
            // with the dimension's global id and new name.
            return EditDimensionsService.Rename(context.Design, command.GlobalId, command.Name).MapToEmptyCommands();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenameStreamCommand command, EditDesignVisitorContext context)
        {
            return EditStreamsService.Rename(context.Design, command.GlobalId, command.Name).MapToEmptyCommands();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenamePropertyCommand command, EditDesignVisitorContext context)
        {
            throw new NotImplementedException();
        }

        public Result<IEnumerable<IEditCommand>> Visit(RenameMeasureCommand command, EditDesignVisitorContext context)
        {
            // no need to call MapToEmptyCommands since function EditMeasuresService.Rename return IEnumerable<IEditCommand> already
            return EditMeasuresService.Rename(context.Design, command.GlobalId, command.Name); 
        }

        public Result<IEnumerable<IEditCommand>> Visit(UpdateMeasureCalculationCommand command, EditDesignVisitorContext context)
        {
            // A failure from the service passes through unchanged, and success yields no further
            // commands.
            return EditMeasuresService.UpdateCalculation(context.Design, command.GlobalId, command.Calculation).MapToEmptyCommands();
        }
    }
}
