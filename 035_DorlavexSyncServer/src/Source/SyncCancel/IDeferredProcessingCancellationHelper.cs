/*
 * Marks an upload session as cancelled at the given timestamp.
 */
using System;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.Source.SyncCancel
{
    public interface IDeferredProcessingCancellationHelper
    {
        void MarkSessionAsCancelled(EFUploadSession uploadSession, DateTime timestamp);
    }
}
