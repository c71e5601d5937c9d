/*
 * Extension helpers that treat a set EndDate as the sign that a source or item log has ended. They
 * close an item log as Finished or Failed by setting EndDate, Status and the warning count or
 * message; nothing is saved here.
 */
using Dorlavex.Sync.Entities;
using System;

namespace Dorlavex.Sync.Server;

public static class EntitiesExtensions
{
    public static bool HasTerminated(this EFItemLog itemLog) =>
        itemLog.EndDate.HasValue;

    public static bool HasTerminated(this EFSourceLog sourceLog) =>
        sourceLog.EndDate.HasValue;

    public static void SetToFinished(this EFItemLog itemLog, DateTime terminationTime, int? warningCount)
    {
        itemLog.EndDate      = terminationTime;
        itemLog.Status       = "Finished";
        itemLog.WarningCount = warningCount;
    }

    public static void SetToFailed(this EFItemLog itemLog, DateTime terminationTime, string message)
    {
        itemLog.EndDate = terminationTime;
        itemLog.Status  = "Failed";
        itemLog.Message = message;
    }
}
