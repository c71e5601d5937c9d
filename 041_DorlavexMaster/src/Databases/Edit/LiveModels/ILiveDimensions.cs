using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    /// <summary>
    /// Applies a dimension rename to the live database by global id. A failure carries error
    /// information in the Result instead of throwing.
    /// </summary>
    public interface ILiveDimensions
    {
        /// <summary>
        /// Updates the name of the dimension specified.
        /// </summary>
        /// <param name="globalId">The GlobalID of the dimension to be updated.</param>
        /// <param name="name">The name to upate it to.</param>
        /// <returns>A result, that can be either Success or a failure with error information.</returns>
        Result UpdateName(Guid globalId, DimensionName name);
    }
}
