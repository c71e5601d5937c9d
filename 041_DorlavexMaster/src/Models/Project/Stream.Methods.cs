#nullable enable
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models.Project;

public class StreamsList : List<Stream>
{
    public StreamsList()
    { }
    public StreamsList(IEnumerable<Stream> streams) : base(streams)
    { }

    public Stream AddAndGetNewStream(
        string name,
        bool isBalance = false,
        bool isStatistical = false,
        bool isLocked = false,
        Stream? templateFrom = null,
        int? suppliedID = null,
        bool isStatisticalVariance = false)
    {
        var stream = new Stream();
        if (templateFrom != null) {
            stream.CopyProperties(templateFrom);
        }
        stream.Name = name;
        stream.Title = name;
        // A supplied ID is used as is, with no duplicate check; otherwise the next ID is one above
        // the current maximum, or 1 for an empty list.
        stream.ID =
            suppliedID ??
            (this.Any() ?
            this.Max(s => s.ID) + 1 :
            1);
        stream.IsBalance = isBalance;
        stream.IsStatistical = isStatistical;
        stream.IsStatisticalVariance = isStatisticalVariance;
        stream.IsLocked = isLocked;
        // Locked streams go straight after the last locked stream, pushing unlocked ones down;
        // with no locked streams they go after the highest position, or to 0 on an empty list.
        int position = stream.IsLocked ?
            (this.Where(s => s.IsLocked).Select(s => s.Position).DefaultIfEmpty(this.Select(s => s.Position).DefaultIfEmpty(-1).Max()).Max() + 1) :
            (this.Select(s => s.Position).DefaultIfEmpty(-1).Max() + 1);

        // Position is set before the stream is added, so SetPosition shifts only the streams
        // already in the list.
        SetPosition(stream, position);
        this.Add(stream);
        return stream;
    }

    public Stream? GetStream(int id)
    {
        // Throws if two streams share the ID; returns null when none match.
        return this.SingleOrDefault(s => s.ID == id);
    }

    public bool TryRemoveStream(int id)
    {
        var stream = this.GetStream(id);
        if (stream == null) {
            return false;
        }

        bool success = this.Remove(stream);
        if (this.Any()) {
            // Re-seating the lowest stream at 0 renumbers every other stream consecutively from 1,
            // closing the gap left by the removed one.
            this.SetPosition(this.OrderBy(s => s.Position).First(), 0);  //Update position so no gaps are left behind
        }
        return success;
    }

    /// <summary>
    /// Sets the Position of the given Stream to the given position and updates the positions of all other Streams to make space for it if necessary.
    /// </summary>
    /// <param name="stream">The stream to set the position of.</param>
    /// <param name="position">The position to assign to the stream.</param>
    private void SetPosition(Stream stream, int position)
    {
        // Only streams at or above the target position move; they are renumbered consecutively
        // from position + 1, which also closes any earlier gaps among them.
        var streamsToUpdate = this.Where(s => s != stream && s.Position >= position);
        var newPosition = position + 1;
        foreach (Stream positionedStream in streamsToUpdate.OrderBy(s => s.Position).ToList()) {
            positionedStream.Position = newPosition;
            newPosition++;
        }
        stream.Position = position;
    }
}
