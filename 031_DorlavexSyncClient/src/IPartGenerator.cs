using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// A producer that fills Queue with parts; consumers read the queue until they reach the
    /// countdown event.
    /// </summary>
    public interface IPartGenerator : IDisposable
    {
        /// <summary>
        /// Blocking collection used to store parts - a countdown event is also added to the queue (this is the Service contract - so client and service communicate via this queue).
        /// </summary>
        BlockingCollection<PartQueueEntry> Queue { get; }

        /// <summary>
        /// Identifies number of warnings.
        /// </summary>
        int WarningCount { get; }

        /// <summary>
        /// Column metadata.
        /// </summary>
        IList<Column> Columns { get; }

        /// <summary>
        /// This should be called within a Task - blocks until all parts,
        /// and a countdown event have been placed in the 'Queue' Property.
        /// </summary>
        Task GenerateParts(CancellationTokenSource cancellationTokenSource);
    }
}
