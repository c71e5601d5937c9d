/*
 * Marks an upload session and each of its item upload sessions still Open as Canceled, stamping
 * them all with the same end time. Item sessions in other states are left unchanged, and nothing
 * is saved here.
 */
using System;
using System.Linq;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.Source.SyncCancel
{
    internal class DeferredProcessingCancellationHelper : IDeferredProcessingCancellationHelper
    {
        public void MarkSessionAsCancelled(EFUploadSession uploadSession, DateTime timestamp)
        {
            foreach (var session in uploadSession.ItemUploadSessions.Where(session => session.Status == "Open"))
            {
                session.EndTime = timestamp;
                session.Status = "Canceled";
            }

            uploadSession.EndTime = timestamp;
            uploadSession.Status = "Canceled";
        }
    }
}
