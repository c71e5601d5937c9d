using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    /// <summary>
    /// Live counterpart of the measure edits, keyed by global id. The parameter of
    /// UpdateCalculation is named name but holds the calculation, and each method reports failure
    /// with error information inside the Result.
    /// </summary>
    public interface ILiveMeasures
    {
        /// <summary>
        /// Updates the name of the specified measure.
        /// </summary>
        /// <param name="globalId">The global ID of the measure to be updated.</param>
        /// <param name="name">The name to update it to.</param>
        /// <returns>A result, that can be either Success or a failure with error information.</returns>
        Result UpdateName(Guid globalId, MeasureName name);

        /// <summary>
        /// Updates the calculation of the specified measure.
        /// </summary>
        /// <param name="globalId">The global ID of the measure to be updated.</param>
        /// <param name="name">The calculation to update it to.</param>
        /// <returns>A result, that can be either Success or a failure with error information.</returns>
        Result UpdateCalculation(Guid globalId, MeasureCalculation name);

        /// <summary>
        /// Reorders the measures.
        /// </summary>
        /// <param name="ordering">The GlobalIDs of measures in the order they should now appear in.</param>
        /// <returns>A result, that can be either Success or a failure with error information.</returns>
        Result Reorder(IEnumerable<Guid> ordering);
    }
}
