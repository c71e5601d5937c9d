using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit;

/// <summary>
/// Stream edits act on a Project design. Rename returns the updated stream wrapper, while Reorder
/// returns only a success or failure.
/// </summary>
public interface IEditStreamsService
{
    /// <summary>
    /// Renames the specified Stream.
    /// </summary>
    /// <param name="design">The design in which the stream exists.</param>
    /// <param name="globalId">The global identifier of the stream to be renamed.</param>
    /// <param name="name">The new name for the specified stream.</param>
    /// <returns>The stream with its name updated.</returns>
    Result<StreamWrapper> Rename(Project design, Guid globalId, StreamName name);

    /// <summary>
    /// Reorders the streams.
    /// </summary>
    /// <param name="design">The design in which the streams exist.</param>
    /// <param name="ordering">The GlobalIDs of streams in the order they should now appear in.</param>
    /// <returns>The result of the reordering.</returns>
    Result Reorder(Project design, IEnumerable<Guid> ordering);
}
