/*
 * Reports whether real-time sync items exist, lists them, and reads a real-time item's cached
 * maximum sequence over a sync connection as an int?, with a timeout that defaults to null.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Entities;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal interface IRealTimeItemsManager
    {
        bool HasRealTimeSyncItems { get; }
        IEnumerable<EFItem> RealTimeSyncItems { get; }
        int? GetCachedMaxSequence(int realTimeItemID, IWrappedSqlConnection syncDbConnection, TimeSpan? timeout = null);
    }
}
