/*
 * Decides whether a designer build's result can be relied on by looking for other ETL activity
 * around it. PreBuildCheck inspects the current state of custom actions, sync sources and
 * connectors. PostBuildCheck maps the build's final status to a failure or timeout code. For
 * builds that reached ingestion, it instead looks for custom actions, syncs and sync scripts that
 * started after the build began. Both return lists of the string codes declared as constants here,
 * and an empty list means no issue was found.
 */
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using Dorlavex.Master.Contexts;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using static Dorlavex.EventHandlers.DatabaseBuildStarted.DesignerBuildStatus;

namespace Dorlavex.Jobs.NextGenETL
{
    public class NextGenDesignerBuildSafetyChecker : INextGenDesignerBuildSafetyChecker
    {
        public NextGenDesignerBuildSafetyChecker(
            ICustomActionRepository customActions,
            ISourceContext syncSources,
            ISourceLogContext syncSourceLogs,
            ISyncScriptContext syncScripts,
            IDorlavexConnectContext dorlavexConnects)
        {
            CustomActions = customActions ?? throw new ArgumentNullException(nameof(customActions));
            SyncSources = syncSources ?? throw new ArgumentNullException(nameof(syncSources));
            SyncSourceLogs = syncSourceLogs ?? throw new ArgumentNullException(nameof(syncSourceLogs));
            SyncScripts = syncScripts ?? throw new ArgumentNullException(nameof(syncScripts));
            DorlavexConnects = dorlavexConnects ?? throw new ArgumentNullException(nameof(dorlavexConnects));
        }

        /// <summary>
        /// Each code's value is its own name through nameof, so comparing against the constant or
        /// against the literal text gives the same result.
        /// </summary>
        public const string CUSTOM_ACTION_IN_PROGRESS = nameof(CUSTOM_ACTION_IN_PROGRESS);
        public const string CUSTOM_ACTION_STARTED_SINCE_BUILD_START = nameof(CUSTOM_ACTION_STARTED_SINCE_BUILD_START);
        public const string DESIGNER_BUILD_FAILED = nameof(DESIGNER_BUILD_FAILED);
        public const string DESIGNER_BUILD_TIMEOUT = nameof(DESIGNER_BUILD_TIMEOUT);
        public const string CONNECTORS_CONFIGURED = nameof(CONNECTORS_CONFIGURED);
        public const string SYNC_IN_PROGRESS = nameof(SYNC_IN_PROGRESS);
        public const string SYNC_SCRIPT_STARTED_SINCE_BUILD_START = nameof(SYNC_SCRIPT_STARTED_SINCE_BUILD_START);
        public const string SYNC_STARTED_DURING_EXTRACTION = nameof(SYNC_STARTED_DURING_EXTRACTION);

        private ICustomActionRepository CustomActions { get; }
        private IDorlavexConnectContext DorlavexConnects { get; }
        private ISyncScriptContext SyncScripts { get; }
        private ISourceLogContext SyncSourceLogs { get; }
        private ISourceContext SyncSources { get; }

        /// <summary>
        /// The three time arguments are used only for INGESTING and SUCCEEDED. For those statuses
        /// nextGenExtractionEndTime must have a value, because .Value throws
        /// InvalidOperationException on null.
        /// </summary>
        public IList<string> PostBuildCheck(DesignerBuildStatus status, DateTimeOffset buildStartTime, DateTimeOffset classicDataLoadEndTime, DateTimeOffset? nextGenExtractionEndTime)
        {
            switch (status)
            {
                case FAILED:
                case UNSUPPORTED_DESIGN:
                case CANCELLING:
                case CANCELLED:
                case NOT_FOUND:
                    return new List<string> { DESIGNER_BUILD_FAILED };

                // A build that is still starting or extracting when it is checked has not
                // finished, so it is reported as a timeout rather than a failure.
                case STARTING:
                case EXTRACTING:
                    return new List<string> { DESIGNER_BUILD_TIMEOUT };

                case INGESTING:
                case SUCCEEDED:
                    return CheckForEtlActivity(buildStartTime, classicDataLoadEndTime, nextGenExtractionEndTime.Value);

                // Any status not listed above throws rather than letting the build pass unchecked.
                default:
                    throw new ArgumentException($"Unknown status '{status}'.", nameof(status));
            }
        }

        /// <summary>
        /// Codes are added in a fixed order: custom action, then sync, then connectors. Each check
        /// reads its whole source through GetAll.
        /// </summary>
        public IList<string> PreBuildCheck()
        {
            var issues = new List<string>();
            if (HasCustomActionInProgress())
            {
                issues.Add(CUSTOM_ACTION_IN_PROGRESS);
            }
            if (HasSyncInProgress())
            {
                issues.Add(SYNC_IN_PROGRESS);
            }
            if (HasDorlavexConnects())
            {
                issues.Add(CONNECTORS_CONFIGURED);
            }
            // The returned list is immutable, so calling Add on the IList throws
            // NotSupportedException.
            return ImmutableList.CreateRange(issues);
        }

        /// <summary>
        /// Several codes can come back together. For example, a custom action and a sync script
        /// that both started after the build began yield two entries.
        /// </summary>
        private IList<string> CheckForEtlActivity(DateTimeOffset buildStartTime, DateTimeOffset classicDataLoadEndTime, DateTimeOffset nextGenExtractionEndTime)
        {
            var issues = new List<string>();
            if (HasCustomActionStartedSinceBuildStart(buildStartTime))
            {
                issues.Add(CUSTOM_ACTION_STARTED_SINCE_BUILD_START);
            }
            if (HasSyncStartedDuringClassicDataLoadOrDesignerBuildExtraction(buildStartTime, classicDataLoadEndTime, nextGenExtractionEndTime))
            {
                issues.Add(SYNC_STARTED_DURING_EXTRACTION);
            }
            if (HasSyncScriptStartedSinceBuildStart(buildStartTime))
            {
                issues.Add(SYNC_SCRIPT_STARTED_SINCE_BUILD_START);
            }
            return ImmutableList.CreateRange(issues);
        }

        private bool HasCustomActionInProgress()
        {
            // Only the JobStatus values "Queued" and "In Progress" count as running; any other
            // status is ignored.
            return CustomActions.GetAll().Any(ca =>
                ca.JobStatus.EqualsOneOf(new[]
                {
                    "Queued",
                    "In Progress"
                }));
        }

        private bool HasCustomActionStartedSinceBuildStart(DateTimeOffset buildStartTime)
        {
            // The cast turns this into a nullable comparison, which is false when JobStart has no
            // value, so actions that never started are not counted. A start exactly at
            // buildStartTime does count.
            return CustomActions.GetAll().Any(ca => (DateTimeOffset?)ca.JobStart >= buildStartTime);
        }

        /// <summary>
        /// Any configured connector is reported, whatever its state.
        /// </summary>
        private bool HasDorlavexConnects()
        {
            return DorlavexConnects.GetAll().Any();
        }

        private bool HasSyncInProgress()
        {
            // Only the exact status text "Syncing" counts, compared with ==.
            return SyncSources.GetAll().Any(s => s.Status == "Syncing");
        }

        private bool HasSyncScriptStartedSinceBuildStart(DateTimeOffset buildStartTime)
        {
            // This uses the same nullable comparison as for custom actions: a script with no start
            // time is not counted, and one starting exactly at buildStartTime is.
            return SyncScripts.GetAll().Any(ca => (DateTimeOffset?)ca.JobStart >= buildStartTime);
        }

        private bool HasSyncStartedDuringClassicDataLoadOrDesignerBuildExtraction(DateTimeOffset buildStartTime, DateTimeOffset classicDataLoadEndTime, DateTimeOffset nextGenExtractionEndTime)
        {
            // The window ends at whichever end time is later. For example, a classic load ending
            // at 10:05 and an extraction ending at 10:20 give a window from buildStartTime to
            // 10:20.
            var endTime = classicDataLoadEndTime > nextGenExtractionEndTime ? classicDataLoadEndTime : nextGenExtractionEndTime;
            return SyncSourceLogs.HasAnyStartedInTimeRange(buildStartTime, endTime);
        }
    }
}
