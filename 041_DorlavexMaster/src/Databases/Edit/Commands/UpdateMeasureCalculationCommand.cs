/*
 * Carries a measure's global identifier and its new calculation. It dispatches itself to the
 * visitor's overload for this command, which may yield follow-up commands or a failure.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Commands.Visitors;

namespace Dorlavex.Master.Databases.Edit.Commands
{
    public class UpdateMeasureCalculationCommand : IEditCommand
    {
        public UpdateMeasureCalculationCommand(Guid globalId, MeasureCalculation calculation)
        {
            GlobalId = globalId;
            Calculation = calculation;
        }

        public Guid GlobalId { get; }
        public MeasureCalculation Calculation { get; }

        public Result<IEnumerable<IEditCommand>> Accept<T>(IEditCommandVisitor<T> visitor, T context)
        {
            return visitor.Visit(this, context);
        }
    }
}
