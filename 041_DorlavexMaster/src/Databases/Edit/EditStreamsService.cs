/*
 * Validates and applies renaming and reordering of a project design's streams. It finds each
 * stream by global id through a new design facade, changes the stream wrapper in place, and
 * returns failed Results for refused edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit;

public class EditStreamsService : IEditStreamsService
{
    public EditStreamsService(ISyncSqlConnectionCache connectionCache)
    {
        ConnectionCache = connectionCache;
    }

    private ISyncSqlConnectionCache ConnectionCache { get; }

    /// <summary>
    /// Fails when the stream is missing, the name is unchanged or another stream already holds it;
    /// on success the renamed wrapper becomes a successful Result. No other part of the design is
    /// rewritten.
    /// </summary>
    public Result<StreamWrapper> Rename(Project design, Guid globalId, StreamName name)
    {
        var designFacade = GetDesignFacade(design);
        var optionalStream = designFacade.Streams.GetByGlobalId(globalId);

        if (optionalStream.HasNoValue)
            return Result.Failure<StreamWrapper>(
                $"Stream with global id '{globalId}' could not be found");

        var stream = optionalStream.Value;

        if (stream.Name == name.Value)
            return Result.Failure<StreamWrapper>(
                $"Cannot rename stream to '{name}'. The name has not changed.");

        if (designFacade.Streams.Any(s => s.Name == name))
            return Result.Failure<StreamWrapper>(
                $"Cannot rename stream to '{name}'. The name is not unique.");

        stream.Name = name;
        return stream;
    }
    
    /// <summary>
    /// Requires one id per stream and a changed order, then sets each stream's Position to its
    /// index in the ordering, so [C, A, B] puts C at 0.
    /// </summary>
    public Result Reorder(Project design, IEnumerable<Guid> ordering)
    {
        var streams = GetDesignFacade(design).Streams;
        var orderingList = ordering.ToList();

        if (orderingList.Count != streams.Count())
            return Result.Failure(
                $"Ordering has {orderingList.Count} global ids. Expected {streams.Count()}.");

        if (!OrderHasChanged(streams.ToList(), orderingList))
            return Result.Failure("Ordering has not changed.");

        for (var n = 0; n < orderingList.Count; n++)
        {
            var streamGlobalId = orderingList[n];
            var optionalStream = streams.GetByGlobalId(streamGlobalId);

            if (optionalStream.HasNoValue)
                return Result.Failure(
                    $"Stream with global id '{streamGlobalId}' could not be found");

            optionalStream.Value.Position = n;
        }

        return Result.Success();
    }

    /// <summary>
    /// Compares the current stream order with the ordering, index by index; it relies on the count
    /// check in Reorder so that the ordering is never shorter.
    /// </summary>
    private static bool OrderHasChanged(List<StreamWrapper> streams, IList<Guid> ordering)
    {
        for (var n = 0; n < streams.Count; n++)
            if (streams[n].GlobalId != ordering[n])
                return true;

        return false;
    }
    
    private IDesignFacade GetDesignFacade(Project design)
    {
        return new DesignFacade(design, ConnectionCache);
    }
}
