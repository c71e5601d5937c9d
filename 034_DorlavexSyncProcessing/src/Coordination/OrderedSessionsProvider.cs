/*
 * Walks the Pending sessions of a source from the oldest StartTime onward. Each session in a
 * non-completed end state whose item sessions are all in a non-complete end state is collected as
 * skippable. The first session that does not match becomes the next eligible one, and the walk
 * stops there. Nothing is modified here; the caller applies the flags.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.Coordination
{
    internal class OrderedSessionsProvider : IOrderedSessionsProvider
    {
        public OrderedSessionsProvider(IDbSet<EFUploadSession> uploadSessions)
        {
            UploadSessions = uploadSessions;
        }

        private IDbSet<EFUploadSession> UploadSessions { get; }
        
        public (IList<EFUploadSession>, EFUploadSession) GetNextEligibleSessionToProcess(int sourceID)
        {
            var sessionsToMarkTerminal = new List<EFUploadSession>();
            EFUploadSession nextEligibleSession = null;

            // The Include loads item sessions together with the query, for the All check below.
            var sessions = UploadSessions
                .Include(session => session.ItemUploadSessions)
                .Where(session => session.SourceID == sourceID && session.ProcessFlag == "Pending")
                .OrderBy(session => session.StartTime);

            foreach (var session in sessions)
            {
                if (session.IsInNonCompletedEndState())
                {
                    // All is true for a session with no item sessions, so such a session is
                    // skipped too. For example, with A (failed, items failed) and then B
                    // (running), the result is ([A], B).
                    if (session.ItemUploadSessions.All(itemUploadSession => itemUploadSession.IsInNonCompleteEndState()))
                    {
                        sessionsToMarkTerminal.Add(session);
                        continue;
                    }
                }

                nextEligibleSession = session;
                break;
            }

            return (sessionsToMarkTerminal, nextEligibleSession);
        }
    }
}
