/*
 * Manages a NextGen job keyed by database ID, design version and build ID: run, cancel, restart
 * unless it is completed or canceled, and update.
 */
using Dorlavex.Master.BFP.Models;
using System;
using System.Collections.Generic;

namespace Dorlavex.Jobs.NextGenETL
{
    public interface INextGenPostClassicBuildJobService
    {
        void CancelExistingJob(int databaseID, int designVersion, string buildId);

        void RestartLatestJobIfNotCompletedOrCanceled(int databaseID, int designVersion, string buildId, string databaseName);

        void Run(int databaseID, string databaseName, int designVersion, string buildId);

        /// <summary>
        /// Update adds a start and end window, a stream string and dimension filters to the usual
        /// job keys.
        /// </summary>
        void Update(int databaseId, string databaseName, int designVersion, DateTime end, IEnumerable<DimensionFilter> filters, DateTime start, string stream, string buildId);
    }
}
