/*
 * Data access for DorlavexConnectRun records. It creates and updates runs and deletes them by run,
 * by connector or by connector version. It looks runs up by run ID or job ID, lists them with
 * optional paging and moves them to the cancelled, failed or queued state. Run summaries come back
 * as DorlavexConnectRunInfo.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models;
using Shared.Helpers;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IDorlavexConnectRunContext
    {
        void Create(DorlavexConnectRun model);

        void Update(DorlavexConnectRun model);

        void Delete(int runID);

        void DeleteAllForDorlavexConnect(int dorlavexConnectID);

        void DeleteAllForVersion(int dorlavexConnectID, int version);

        DorlavexConnectRun GetByIDOrThrow(int runID);

        DorlavexConnectRun GetByJobIDOrThrow(string jobID);

        IEnumerable<DorlavexConnectRun> GetAllForVersion(int dorlavexConnectID, int version, PageRequest request = null);


        IEnumerable<DorlavexConnectRun> GetAllForDorlavexConnect(int dorlavexConnectID, PageRequest request = null);

        /// <summary>
        /// Cancel takes an Action&lt;string&gt; that the implementation receives for the job
        /// service side of the cancellation.
        /// </summary>
        void Cancel(int runID, Action<string> jobServiceCancellationCallback);

        void SetToFailed(int runID, string reason);

        void SetToQueued(int id);

        DorlavexConnectRun GetByIDOrThrowNoCache(int runId);

        IEnumerable<DorlavexConnectRun> GetAllUnfinished();

        /// <summary>
        /// The Maybe type from CSharpFunctionalExtensions lets this result be absent without using
        /// null.
        /// </summary>
        Maybe<DorlavexConnectRunInfo> GetCurrentRunInfoForDorlavexConnect(int dorlavexConnectID);

        IEnumerable<DorlavexConnectRunInfo> GetAllRunInfoForDorlavexConnect(int dorlavexConnectID, PageRequest request = null);

        DorlavexConnectRunInfo GetRunInfoByIDOrThrow(int runId);
    }
}
