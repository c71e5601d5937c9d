/*
 * Drives NextGenDesignerBuildSafetyChecker against fakes of its five data sources: custom actions,
 * sources, source logs, sync scripts and connectors. PreBuildCheck should flag a custom action in
 * progress, a syncing source and any configured connector. PostBuildCheck maps an unfinished build
 * status to a failure or a timeout issue. For a finished build, it looks for custom actions,
 * source syncs and sync scripts that started after the build began. The fake source log records in
 * _syncWindow the range it was asked about, so tests can check the window the checker computes.
 */
using System;
using System.Collections.Generic;
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using Dorlavex.Jobs.NextGenETL;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Xunit;
using static Dorlavex.Jobs.NextGenETL.NextGenDesignerBuildSafetyChecker;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The checks the next-gen designer build job runs before and after a build.
    /// </summary>
    public class NextGenDesignerBuildSafetyCheckerTests
    {
        /// <summary>
        /// A UTC start time. Job start times in the tests are offsets from its UtcDateTime, so they
        /// compare on the same clock.
        /// </summary>
        private static readonly DateTimeOffset BuildStart = new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Holds the last range passed to HasAnyStartedInTimeRange. It stays null if the checker
        /// never asks, and each call overwrites it, including calls from a second checker in the
        /// same test.
        /// </summary>
        private (DateTimeOffset, DateTimeOffset)? _syncWindow;

        /// <summary>
        /// Any argument left null becomes an empty array, so a test sets up only the data its case
        /// needs. syncStartedInWindow is what the source log answers for any range.
        /// </summary>
        private NextGenDesignerBuildSafetyChecker Checker(
            CustomActionSummary[] customActions = null, SourceDto[] sources = null, SyncScript[] scripts = null,
            DorlavexConnect[] connectors = null, bool syncStartedInWindow = false)
        {
            return new NextGenDesignerBuildSafetyChecker(
                new Fake<ICustomActionRepository>().On("GetAll", _ => customActions ?? new CustomActionSummary[0]).Object,
                new Fake<ISourceContext>().On("GetAll", _ => sources ?? new SourceDto[0]).Object,
                new Fake<ISourceLogContext>().On("HasAnyStartedInTimeRange", a =>
                {
                    _syncWindow = ((DateTimeOffset)a[0], (DateTimeOffset)a[1]);
                    return syncStartedInWindow;
                }).Object,
                new Fake<ISyncScriptContext>().On("GetAll", _ => scripts ?? new SyncScript[0]).Object,
                new Fake<IDorlavexConnectContext>().On("GetAll", _ => connectors ?? new DorlavexConnect[0]).Object);
        }

        /// <summary>
        /// Only the job status and the job start vary. The other constructor values are fixed and
        /// shared by every case.
        /// </summary>
        private static CustomActionSummary CustomAction(string jobStatus, DateTime? jobStart = null) =>
            new CustomActionSummary(1, "Scheduled", "ca", null, null, null, null, "SQL", null, default, jobStatus, null, jobStart, null);

        [Fact]
        public void PreBuildCheck_reports_running_custom_action_syncing_source_and_connectors()
        {
            var issues = Checker(
                customActions: new[] { CustomAction("Done"), CustomAction("In Progress") },
                sources: new[] { new SourceDto { Status = "Idle" }, new SourceDto { Status = "Syncing" } },
                connectors: new[] { new DorlavexConnect() }).PreBuildCheck();

            // Done and Idle raise nothing. The issues are expected in the order custom action,
            // sync, connectors.
            Assert.Equal(new[] { CUSTOM_ACTION_IN_PROGRESS, SYNC_IN_PROGRESS, CONNECTORS_CONFIGURED }, issues);
            Assert.Empty(Checker(customActions: new[] { CustomAction("Done") }).PreBuildCheck());
        }

        [Theory]
        [InlineData(DesignerBuildStatus.FAILED, DESIGNER_BUILD_FAILED)]
        [InlineData(DesignerBuildStatus.CANCELLED, DESIGNER_BUILD_FAILED)]
        [InlineData(DesignerBuildStatus.NOT_FOUND, DESIGNER_BUILD_FAILED)]
        [InlineData(DesignerBuildStatus.STARTING, DESIGNER_BUILD_TIMEOUT)]
        [InlineData(DesignerBuildStatus.EXTRACTING, DESIGNER_BUILD_TIMEOUT)]
        public void PostBuildCheck_of_an_unfinished_build_reports_failure_or_timeout(DesignerBuildStatus status, string expected)
        {
            Assert.Equal(new[] { expected }, Checker().PostBuildCheck(status, BuildStart, BuildStart, null));
        }

        [Fact]
        public void PostBuildCheck_of_a_finished_build_looks_for_etl_activity_since_the_build_started()
        {
            var scriptStarted = new SyncScript { JobStart = BuildStart.UtcDateTime.AddMinutes(1) };
            var checker = Checker(
                customActions: new[] { CustomAction("Done", BuildStart.UtcDateTime.AddMinutes(-5)), CustomAction("Done", BuildStart.UtcDateTime.AddMinutes(2)) },
                scripts: new[] { new SyncScript(), scriptStarted },
                syncStartedInWindow: true);

            // The first custom action starts five minutes before the build, and the first script
            // has no start time. So each list yields its one issue from its second entry, which
            // starts after the build.
            var issues = checker.PostBuildCheck(DesignerBuildStatus.SUCCEEDED, BuildStart, BuildStart.AddMinutes(5), BuildStart.AddMinutes(20));

            Assert.Equal(new[] { CUSTOM_ACTION_STARTED_SINCE_BUILD_START, SYNC_STARTED_DURING_EXTRACTION, SYNC_SCRIPT_STARTED_SINCE_BUILD_START }, issues);
            // The sync window runs from the build start to the later of the two end times.
            Assert.Equal((BuildStart, BuildStart.AddMinutes(20)), _syncWindow);
            // Here the end times are swapped, so thirty minutes is the later one and ends the
            // window. INGESTING still reaches the sync lookup, as the updated window on the next
            // line shows.
            Assert.Empty(Checker().PostBuildCheck(DesignerBuildStatus.INGESTING, BuildStart, BuildStart.AddMinutes(30), BuildStart.AddMinutes(20)));
            Assert.Equal((BuildStart, BuildStart.AddMinutes(30)), _syncWindow);
        }

        [Fact]
        public void PostBuildCheck_of_a_finished_build_needs_the_extraction_end_time()
        {
            // For a finished build, a null extraction end time throws instead of producing a
            // window.
            Assert.Throws<InvalidOperationException>(() => Checker().PostBuildCheck(DesignerBuildStatus.SUCCEEDED, BuildStart, BuildStart, null));
        }
    }
}
