using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit;

/// <summary>
/// Dimension edits act on a review-ready Project design, and a failed rename comes back as a Result
/// failure.
/// </summary>
public interface IEditDimensionsService
{
    /// <summary>
    /// Renames the specified dimension.
    /// </summary>
    /// <param name="design">The review ready design to edit.</param>
    /// <param name="globalId">The global id of the dimension to be renamed.</param>
    /// <param name="name">The name to rename it to.</param>
    /// <returns>The renamed dimension.</returns>
    Result<AbstractDimension> Rename(Project design, Guid globalId, DimensionName name);
}
