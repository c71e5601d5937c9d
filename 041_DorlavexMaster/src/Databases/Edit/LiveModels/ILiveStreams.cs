using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit.LiveModels;

/// <summary>
/// Live counterpart of the stream edits. Reorder takes the full sequence of stream global ids in
/// the order they should appear, and a failure carries an error message.
/// </summary>
public interface ILiveStreams
{
    /// <summary>
    /// Renames the specified Stream.
    /// </summary>
    /// <param name="globalId">The global identifier of the stream to be updated.</param>
    /// <param name="name">The new name for the specified stream.</param>
    /// <returns>The result of the rename, either a Success or a Failure with an error message.</returns>
    Result UpdateName(Guid globalId, StreamName name);

    /// <summary>
    /// Reorders the streams.
    /// </summary>
    /// <param name="ordering">A enumerable of GlobalIds that defines the order that the streams should be in.</param>
    /// <returns>The result of a the reordering, can be Success or a Failure with an error message.</returns>
    Result Reorder(IEnumerable<Guid> ordering);
}
