/*
 * Ingests real-time item data and budget updates, and catches a named database up through a
 * database builder.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.RealTime;
using Dorlavex.Sync.Client;
using Shared.Time;

namespace Dorlavex.Master.RealTime
{
    internal interface IRealTimeDataIngestor
    {
        RealTimeUpdateResult Accept(int itemID, ItemData itemData);
        /// <summary>
        /// The callback defaults to null, so callers may omit post-ingestion processing; the
        /// implementation sets what its two int arguments mean.
        /// </summary>
        void AcceptBFPBudgetUpdate(Budget budget, DateRange budgetPeriod, IEnumerable<DimensionFilter> dimensionFilters, List<BudgetRecord> records, Action<Models.Database, int, int> postIngestionProcessingMethod = null);
        void CatchUpDatabase(string databaseName, IDatabaseBuilder databaseBuilder);
    }
}
