/*
 * Turns domain objects (users, dashboards, sync sources and items, queries, sync attempts,
 * database builds) into typed log records and sends each through one shared MetricsLogger under an
 * organisation GUID. Every value is converted to a string before it goes into a record. Most
 * methods wrap the send in try/catch and hand failures to LogError with a small JSON array of
 * identifying fields, so a logging fault does not reach the caller. GenerateSyncProperties gathers
 * sync statistics from a SourceContext into the SyncAttemptStructure that LogSync sends, and it
 * returns null when a lookup throws. Private helpers serialise dictionaries, payloads and owner
 * lists into the string fields.
 */
#nullable enable
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.InternalAnalytics.Logs;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Query;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.Extensions;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.InternalAnalytics.Logs.QueryDetails;
using static Dorlavex.InternalAnalytics.Logs.SyncAttempt;

namespace Dorlavex.Master.Loggers;

public static class MasterLogger
{
    /// <summary>
    /// Every method here uses this one instance. It is a public static field that is not readonly,
    /// so assigning it sends all later events to the new logger. It is named after this class's
    /// full type name.
    /// </summary>
    public static MetricsLogger MetricsLogger = new(typeof(MasterLogger).FullName!);

    /// <summary>
    /// The two usage methods have no try/catch, unlike the methods below, so an exception from
    /// LogEvent reaches the caller. A null userId goes into the record as null, not as a string.
    /// </summary>
    public static void LogDashboardUsage(int? userId, int dashboardID, Guid orgId)
    {
        MetricsLogger.LogEvent(new DashboardUsageLog(dashboardID.ToString(), userId?.ToString()), orgId);
    }

    /// <summary>
    /// Here userId is required, so it is always sent as text.
    /// </summary>
    public static void LogDatabaseUsage(int userId, int databaseID, Guid orgId)
    {

        MetricsLogger.LogEvent(new DatabaseUsageLog(databaseID.ToString(), userId.ToString()), orgId);
    }

    /// <summary>
    /// The nullable LastLogin becomes null when unset. A null user throws inside the try, and the
    /// catch uses null-conditional access so it still reports ID, username and org without throwing
    /// again.
    /// </summary>
    public static void LogUsers(User user, Guid orgId, string? profileName, bool isDeleted = false)
    {
        try
        {
            MetricsLogger.LogEvent(new UserLog(user.ID.ToString(), user.Name, user.Username, user.Email, user.Mobile, user.Phone, user.ProfileID.ToString()!, profileName, user.Group, user.Team, user.Territory, user.Language, user.DorlavexLicence, user.CRMLicence.ToString(), user.RebatesLicence.ToString(), user.TimezoneOrDefault.ToString(), user.TimeZoneInfo.ToString(), user.NotifyBuildFailures.ToString(), user.NotifySyncFailures.ToString(), user.LastLogin?.ToIso8601DateTimeStringWithTimezone(), user.IsAdministrator.ToString(), user.IsLDAPAuthenticated.ToString(), user.IsLocked.ToString(), isDeleted.ToString()), orgId);
        }
        catch (Exception e)
        {
            LogError(UserLog.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { user?.ID, user?.Username, orgId } }));
        }
    }

    /// <summary>
    /// The eighth argument records whether ExternalID has any non-whitespace text: an ExternalID of
    /// "  " gives "False", while the raw ExternalID is still sent beside it.
    /// </summary>
    public static void LogDashboards(Dashboard dashboard, Guid orgId, bool isDeleted = false)
    {
        try
        {
            MetricsLogger.LogEvent(new DashboardLog(dashboard.Name, dashboard.Description, dashboard.ID.ToString(), dashboard.OwnerID.ToString(), dashboard.ModifiedByID.ToString(), dashboard.ModifiedOn.ToIso8601DateTimeStringWithTimezone(), dashboard.SolutionID.ToString(), (!string.IsNullOrWhiteSpace(dashboard.ExternalID)).ToString(), dashboard.ExternalID, isDeleted.ToString()), orgId);
        }
        catch (Exception e)
        {
            LogError(DashboardLog.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { dashboard?.ID, dashboard?.Name, orgId } }));
        }
    }

    /// <summary>
    /// source.ID is read without a null check, so a null source throws there and is reported
    /// through the catch. OwnersToString flattens the owners into a comma-separated string, and a
    /// null owners sequence also ends in the catch.
    /// </summary>
    public static void LogSyncSource(SourceDto source, int userId, IEnumerable<SourceOwner> owners, string? clientName, string? clientVersion, Guid orgId, bool isDeleted = false)
    {
        try
        {
            MetricsLogger.LogEvent(new SyncSource(source.ID.ToString(), source?.Name, source?.DisplayName, userId.ToString(), OwnersToString(owners), source?.Type, source?.IsLocked.ToString(), source?.IsAPersonalSource().ToString(), clientName, clientVersion, isDeleted.ToString()), orgId);
        }
        catch (Exception e)
        {
            LogError(SyncSource.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { UserName = source?.Name, UserId = userId } }));
        }
    }

    /// <summary>
    /// The user field is empty when userId is 0. When userId is set, it is that ID. When userId is
    /// null, it falls back to the first owner link of the item's source: with no userId and owners
    /// 7 then 9, "7" is sent. The SQL is cut to its first 10,000 characters. item!.IsSplitView
    /// dereferences item, so a null item throws into the catch.
    /// </summary>
    public static void LogSyncItem(ItemDto? item, Guid orgId, int? userId, bool isDeleted = false)
    {
        try
        {
            MetricsLogger.LogEvent(new SyncItem(item?.SourceID.ToString(), item?.ID.ToString(), item?.Name, userId == 0 ? string.Empty : userId?.ToString() ?? item?.Source?.OwnerLinks?.FirstOrDefault()?.OwnerID.ToString(), item?.Type, item?.IncrementalProcessType, item?.LooksLikeBudgetData.ToString(), item?.SnapshotPeriod, item?.IsRealTime.ToString(), item!.IsSplitView.ToString(), item?.IsView.ToString(), item?.SQL?.Substring(0, Math.Min(10000, item.SQL.Length)), item?.IsDisabled.ToString(), isDeleted.ToString(), item?.ClientMetadata?.DatabaseDriver, item?.ClientMetadata?.DatabaseType, item?.ClientMetadata?.Delimiter, item?.ClientMetadata?.FileExtension, item?.ClientMetadata?.IsDesignerUpload.ToString(), item?.ClientMetadata?.IsFromDatabase.ToString(), item?.ClientMetadata?.IsFromDirectory.ToString(), item?.ClientMetadata?.Type), orgId);
        }
        catch (Exception e)
        {
            LogError(SyncItem.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { item?.SourceID, item?.Name, userId, orgId } }));
        }
    }

    /// <summary>
    /// Duration is in whatever unit the caller measured. startTime is formatted as given, with no
    /// conversion to UTC here.
    /// </summary>
    public static void LogQuery(MasterContext masterContext, IQueryRequest query, int duration, DateTime startTime)
    {
        try
        {
            // The query XML object is serialised to JSON and sent in full. Its character count
            // goes alongside it, and the truncated flag is always "False".
            var queryXmlString = PayloadToString(query.InputQueryXml);
            // Subdomain is unwrapped from a Maybe, giving null when the organisation has none. A
            // null User leaves UserId null.
            var queryDetails = new QueryDetails(new QueryDetailsStructure
            {
                UserId = masterContext.User?.ID.ToString(),
                DatabaseId = query.DatabaseID.ToString(),
                Subdomain = masterContext.Organisation.Subdomain.Map(s => s.Value).GetValueOrDefault(),
                Duration = duration.ToString(),
                QueryXml = queryXmlString,
                QueryXmlLength = queryXmlString.Length.ToString(),
                QueryXmlTruncated = false.ToString(),
                DatabaseHostName = masterContext.MasterSQLServerNameAndVersion.ServerName,
                DatabaseName = query.DatabaseMetadata.DisplayName,
                IndexingType = query.DatabaseMetadata.IndexType,
                StartTime = startTime.ToIso8601DateTimeStringWithTimezone()
            });

            MetricsLogger.LogEvent(queryDetails, masterContext.Organisation.ID);
        }
        catch (Exception e)
        {
            LogError(QueryDetails.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { DatabaseId = query?.DatabaseMetadata?.DatabaseName, masterContext?.User?.Username, duration, startTime } }));
        }
    }

    /// <summary>
    /// The record is built straight from properties, with no field conversion here. The
    /// organisation GUID comes from the source context, not from properties.
    /// </summary>
    public static void LogSync(SourceContext sourceContext, SyncAttemptStructure properties)
    {
        try
        {
            var organisationGuid = sourceContext.GetOrganisationGUID();

            var stats = new SyncAttempt(properties);

            MetricsLogger.LogEvent(stats, organisationGuid);
        }
        catch (Exception e)
        {
            LogError(SyncAttempt.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { OrganisationGUID = sourceContext?.GetOrganisationGUID(), properties?.TotalSizeOfSourceFiles_MB, properties?.TotalTime_ms, properties?.UserId, } }));
        }
    }

    /// <summary>
    /// Every catch block in this class routes through here. It tags the error with the log type's
    /// enum name and the CORE_DORLAVEX app name. It has no try/catch of its own, so a failure here
    /// propagates.
    /// </summary>
    public static void LogError(TypeEnum type, string e, string metadata)
    {
        MetricsLogger.LogError(type.ToString(), AppNameEnum.CORE_DORLAVEX, e, metadata);
    }

    /// <summary>
    /// Builds statistics from the latest sync log of one source. Both the item counters and the
    /// part counts are fetched by that log's ID. Item-category counts are taken from the source as
    /// it is now, not as it was at sync time.
    /// </summary>
    public static SyncAttemptStructure? GenerateSyncProperties(SourceContext sourceContext, int sourceID)
    {
        try
        {
            var sizeOfAllItems = sourceContext.GetSizeOfItemsInBytes(sourceID); // returns size in bytes

            var source = sourceContext.GetByID(sourceID);
            var syncLog = sourceContext.GetLatestLogBySourceID(sourceID);

            // Attempted, successful, warning and failed item counts for this sync, plus part-level
            // new, patched, replaced and failed-patch counts, are each read from these two
            // lookups.
            var counters = sourceContext.GetLatestSyncCounters(syncLog.ID);
            var countsBlock = sourceContext.GetLastestSyncCountsBlock(syncLog.ID);

            // If either date is null, the subtraction yields null, and TotalTime_ms is left null.
            var totalTime = syncLog?.EndDate - syncLog?.StartDate;

            // Numbers use four decimals in the current culture. A size of 1,572,864 bytes is
            // divided by 1,048,576 to give 1.5, sent as "1.5000". A null size leaves the MB field
            // null, not "0".
            var syncAttempt = new SyncAttemptStructure
            {
                UserId = sourceContext.GetUserID().ToString(),
                SourceName = source.Name,
                ClientName = syncLog?.ClientName,
                ClientVersion = syncLog?.ClientVersion,
                Status = syncLog?.Status,

                TotalTime_ms = totalTime?.TotalMilliseconds.ToString("F4"),
                TotalSizeOfSourceFiles_MB = sizeOfAllItems.HasValue ? (sizeOfAllItems / (1024.0 * 1024.0)).Value.ToString("F4") : null,
                SourceTotalItemCount = sourceContext.GetItemCount(sourceID).ToString(),
                SourceSplitViewCount = sourceContext.GetSplitViewItemCount(sourceID).ToString(),
                SourceBudgetItemCount = sourceContext.GetBudgetItemCount(sourceID).ToString(),
                SourceSnapshotCount = sourceContext.GetSnapshotItemCount(sourceID).ToString(),
                SourceIncrementalCount = sourceContext.GetIncrementalItemCount(sourceID).ToString(),
                SourceIncrementalProcessTypeCounts = DictionaryToString(sourceContext.GetIncrementalProcessTypeCounts(sourceID)),
                SourceViewCount = sourceContext.GetViewItemCount(sourceID).ToString(),
                AttemptedItemCount = counters.TotalItemCount.ToString(),
                SuccessItemCount = counters.SuccessfulItemCount.ToString(),
                WarningItemCount = counters.WarningItemCount.ToString(),
                FailedItemCount = counters.FailedItemCount.ToString(),
                AttemptedItemsPartCount = countsBlock.TotalPartsCount.ToString(),
                NewPartCount = countsBlock.NewPartCount.ToString(),
                PatchedPartCount = countsBlock.PatchedPartCount.ToString(),
                ReplacedPartCount = countsBlock.ReplacedPartCount.ToString(),
                FailedPatchCount = countsBlock.PatchFailedPartCount.ToString(),
            };

            // The caller must handle the null that the catch below returns.
            return syncAttempt;
        }
        catch (Exception e)
        {
            LogError(DatabaseBuildInfo.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { OrganisationGUID = sourceContext?.GetOrganisationGUID(), UserID = sourceContext?.GetUserID() } }));
            return null;
        }
    }

    /// <summary>
    /// Called with everything already gathered. This method only formats and sends. The failure
    /// flag sent alongside is derived from Status equal to BuildStatus.Failure, separately from the
    /// isSuccessful argument.
    /// </summary>
    internal static void LogDatabaseBuild(DatabaseBuildInfoLoggerData data, string serverName, double duration, int totalDimensionEntityCount, bool isVerified, bool isSuspended, bool isCancelled, bool isSuccessful, DatabaseQuantaTableMetrics? quantaMetrics)
    {
        try
        {
            // A missing start or end time is logged as the default date rather than null. The
            // argument order must match DatabaseBuildInfo's constructor exactly, ending with the
            // 24 hourly usage counts from Hour0 to Hour23. quantaMetrics is dereferenced directly, so a
            // null quantaMetrics throws into the catch.
            MetricsLogger.LogEvent(new DatabaseBuildInfo(data.DatabaseEntity.ID.ToString(), data.DatabaseEntity.DisplayName, serverName, data.DatabaseEntity.BuildJobID, data.DatabaseBuildResult.Timings.StartTime.GetValueOrDefault(default).UtcDateTime.ToIso8601DateTimeStringWithTimezone(), data.DatabaseBuildResult.Timings.EndTime.GetValueOrDefault(default).UtcDateTime.ToIso8601DateTimeStringWithTimezone(), duration.ToString("F4"), data.DatabaseBuildResult.Timings.DimensionLoadTime.FormatSecondsOrDefault("F4"), data.DatabaseBuildResult.Timings.StreamLoadTime.FormatSecondsOrDefault("F4"),
                data.DatabaseBuildResult.Timings.TotalDataLoadTime.FormatSecondsOrDefault("F4"), data.DatabaseBuildResult.Timings.SummarisationTime.FormatSecondsOrDefault("F4"), data.DatabaseBuildResult.BuildTrace.ViewsWereMaterialised.ToString(), data.DatabaseBuildResult.Status.ToString(), data.LastActivityDate?.ToIso8601DateTimeStringWithTimezone(), data.MinDate?.ToIso8601DateTimeStringWithTimezone(), data.MaxDate?.ToIso8601DateTimeStringWithTimezone(),
                data.DatabaseEntity.BuildScheduleJSON, data.DatabaseEntity.NextRun?.ToIso8601DateTimeStringWithTimezone(), data.DatabaseBuildResult.SizeInMB.ToString("F4"), data.DatabaseBuildResult.FirstStreamMaxDate?.ToIso8601DateTimeStringWithTimezone(), data.DatabaseBuildRequestType.ToString(), data.IndexingType.ToString(), data.DatabaseBuildResult.DesignVersion.ToString(), data.DatabaseBuildResult.Statistics?.DimensionCount.ToString(), data.DatabaseBuildResult.Statistics?.TopLevelDimensionCount.ToString(), totalDimensionEntityCount.ToString(),
                data.TriggerBuildFlags.ToString(), isVerified.ToString(), isSuspended.ToString(), isCancelled.ToString(), isSuccessful.ToString(), (data.DatabaseBuildResult.Status == BuildStatus.Failure).ToString(), data.DatabaseBuildResult.ErrorMessage, data.DatabaseBuildResult.HasDataWarnings.ToString(), quantaMetrics.QuantaRows.ToString(), quantaMetrics.QuantaSize.ToString("F4"), quantaMetrics.QuantaBRows.ToString(), quantaMetrics.QuantaBSize.ToString("F4"), data.OrganisationName, data.NextGenFeatureFlag.ToString(), null, data.PreviousBuiltTime?.ToIso8601DateTimeStringWithTimezone(), data.Usage.QueryCount.ToString(),
                data.Usage.Hour0.ToString(), data.Usage.Hour1.ToString(), data.Usage.Hour2.ToString(), data.Usage.Hour3.ToString(), data.Usage.Hour4.ToString(),
                data.Usage.Hour5.ToString(), data.Usage.Hour6.ToString(), data.Usage.Hour7.ToString(), data.Usage.Hour8.ToString(), data.Usage.Hour9.ToString(),
                data.Usage.Hour10.ToString(), data.Usage.Hour11.ToString(), data.Usage.Hour12.ToString(), data.Usage.Hour13.ToString(), data.Usage.Hour14.ToString(),
                data.Usage.Hour15.ToString(), data.Usage.Hour16.ToString(), data.Usage.Hour17.ToString(), data.Usage.Hour18.ToString(), data.Usage.Hour19.ToString(),
                data.Usage.Hour20.ToString(), data.Usage.Hour21.ToString(), data.Usage.Hour22.ToString(), data.Usage.Hour23.ToString()), data.OrganisationID);
        }
        catch (Exception e)
        {
            // Uses null-conditional access on the entity and the build result, so the metadata can
            // still be built when one of them was the cause of the exception.
            LogError(DatabaseBuildInfo.LogType, e.ToString(), JsonConvert.SerializeObject(new[] { new { data.OrganisationID, data.DatabaseEntity?.DisplayName, data.DatabaseEntity?.ID, data.DatabaseEntity?.BuildJobID, data.DatabaseBuildResult?.Status, data.DatabaseBuildResult?.ErrorMessage } }));
        }
    }

    /// <summary>
    /// Packs the incremental process-type counts into one JSON string, because the
    /// SourceIncrementalProcessTypeCounts field is a string.
    /// </summary>
    static string DictionaryToString(IDictionary<string, int> dictionary)
    {
        // A new settings object is built on each call, with the same resolver as PayloadToString.
        var serializerSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCaseExceptDictionaryKeysResolver()
        };
        var jsonString = JsonConvert.SerializeObject(dictionary, serializerSettings);

        return jsonString;
    }

    /// <summary>
    /// Serialises any object, here the query's input XML payload, with the same contract resolver
    /// used for the counts dictionary.
    /// </summary>
    static string PayloadToString(object obj)
    {
        var serializerSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCaseExceptDictionaryKeysResolver()
        };
        var jsonString = JsonConvert.SerializeObject(obj, serializerSettings);

        return jsonString;
    }

    /// <summary>
    /// Joins owner IDs with commas and no spaces: owners 3 and 12 give "3,12", and an empty
    /// sequence gives an empty string. Duplicate IDs are kept.
    /// </summary>
    static string OwnersToString(IEnumerable<SourceOwner> owners)
    {
        var ownerIds = new List<int>();

        foreach (var owner in owners)
        {
            ownerIds.Add(owner.OwnerID);
        }

#pragma warning disable CA1310 // Specify StringComparison for correctness
        return string.Join(",", ownerIds);
#pragma warning restore CA1310 // Specify StringComparison for correctness

    }
}
