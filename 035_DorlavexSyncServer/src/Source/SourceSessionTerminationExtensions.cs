/*
 * Sets a source log's WarningCount to the sum of its item logs' warning counts; with no item logs
 * the sum is zero.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Time;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Server.Source
{
    internal static class SourceSessionTerminationExtensions
    {
        public static void UpdateWarningCountFromItemLogs(this EFSourceLog sourceLog)
        {
            sourceLog.WarningCount = sourceLog.ItemLogs.Sum(il => il.WarningCount);
        }
    }
}
