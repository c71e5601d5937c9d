using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit
{
    /// <summary>
    /// Measure edits act on a Project design, and each outcome is returned as a Result. Only Rename
    /// hands back the edit commands it applied, so callers that need to record follow-up work must
    /// take them from there.
    /// </summary>
    public interface IEditMeasuresService
    {
        /// <summary>
        /// Renames the specified Measure.
        /// </summary>
        /// <param name="design">The design in which the measure exists.</param>
        /// <param name="globalId">The global identifier of the measure to be renamed.</param>
        /// <param name="name">The new name for the specified measure.</param>
        /// <returns>The edit command applied to change the measure's name.</returns>
        Result<IEnumerable<IEditCommand>> Rename(Project design, Guid globalId, MeasureName name);

        /// <summary>
        /// Updates the calculation of the specified measure.
        /// </summary>
        /// <param name="design">The design in which the measure exists.</param>
        /// <param name="globalId">The global identifier of the measure to be renamed.</param>
        /// <param name="calculation">The new calculation for the specified measure.</param>
        /// <returns>The result of the update.</returns>
        Result UpdateCalculation(Project design, Guid globalId, MeasureCalculation calculation);

        /// <summary>
        /// Reorders the measures.
        /// </summary>
        /// <param name="design">The design in which the measures exist.</param>
        /// <param name="ordering">The GlobalIDs of measures in the order they should now appear in.</param>
        /// <returns>The result of the reordering.</returns>
        Result Reorder(Project design, IEnumerable<Guid> ordering);
    }
}
