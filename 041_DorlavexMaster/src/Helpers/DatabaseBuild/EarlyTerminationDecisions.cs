/*
 * Represents ways a database build ends before doing any work. Each decision holds the final
 * BuildStatus, an optional error message, and timings and a trace created empty at construction.
 * ToResult turns these into a DatabaseBuildResult. Each subclass's ApplyTerminalStateToDatabase
 * writes the matching state onto the EFDatabase entity; these classes only set entity properties
 * and never save them.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Models;
using Shared.Time;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal abstract class EarlyTerminationDecision
    {
        protected EarlyTerminationDecision(EFDatabase database, BuildStatus finalBuildStatus, IClock clock, Maybe<string> message = default)
        {
            Database = database;
            FinalBuildStatus = finalBuildStatus;
            Message = message;

            // Start and end are both recorded at construction through the clock, so the result
            // carries timings although no build ran.
            NoTimings = new DatabaseBuildTimings(clock);
            NoTimings.StartAndEndBuild();
            NoBuildTrace = new DatabaseBuildTrace();
        }

        private Maybe<string> Message { get; } = Maybe<string>.None;

        public DatabaseBuildTimings NoTimings { get; }
        public DatabaseBuildTrace NoBuildTrace { get; }


        public BuildStatus FinalBuildStatus { get; }
        protected EFDatabase Database { get; }

        /// <summary>
        /// DesignVersion is 0 when the database has no latest version. ErrorMessage is set only
        /// when a message was supplied, which the sync-pending and already-building decisions never
        /// do.
        /// </summary>
        public DatabaseBuildResult ToResult()
        {
            var result = new DatabaseBuildResult(NoTimings, NoBuildTrace)
            {
                Status = FinalBuildStatus,
                DatabaseName = Database.Name,
                DesignVersion = Database.LatestVersion?.Number ?? 0,
            };

            if (Message.HasValue)
            {
                result.ErrorMessage = Message.GetValueOrThrow();
            }

            return result;
        }

        public abstract void ApplyTerminalStateToDatabase();
    }
    /// <summary>
    /// Puts the database back to the status given by the caller rather than Failed. It reschedules
    /// from the build schedule, marks the database suspended and detaches the build job.
    /// </summary>
    internal class SuspendedDatabaseDecision : EarlyTerminationDecision
    {
        public SuspendedDatabaseDecision(EFDatabase database,
            DatabaseStatus revertToStatus,
            string message,
            IClock clock
            ) : base(database, BuildStatus.Suspended, clock, message)
        {
            RevertToStatus = revertToStatus;
        }

        private DatabaseStatus RevertToStatus { get; }
        public override void ApplyTerminalStateToDatabase()
        {
            Database.Status = RevertToStatus.ToString();
            Database.UpdateNextRunFromBuildSchedule();

            Database.IsSuspended = true;
            Database.BuildJobID = null;
        }
    }
    /// <summary>
    /// Marks the database Failed and reschedules it. It also raises the PreviousBuildNotSuccessful
    /// trigger flag and clears suspension and the build job.
    /// </summary>
    internal class EarlyFailBuildDecision : EarlyTerminationDecision
    {
        public EarlyFailBuildDecision(EFDatabase database, string message, IClock clock) : base(database,
            BuildStatus.Failure, clock, message)
        {

        }

        public override void ApplyTerminalStateToDatabase()
        {
            Database.Status = nameof(DatabaseStatus.Failed);
            Database.UpdateNextRunFromBuildSchedule();
            Database.SetBuildTriggerFlags(TriggerBuildFlagsEnum.PreviousBuildNotSuccessful);

            Database.IsSuspended = false;
            Database.BuildJobID = null;
        }
    }

    internal class SyncPendingThusBackOffDecision : EarlyTerminationDecision
    {
        public SyncPendingThusBackOffDecision(EFDatabase database, IClock clock) : base(database,
            BuildStatus.SyncPending, clock)
        {
        }
        // Don't call UpdateNextRunFromBuildSchedule

        public override void ApplyTerminalStateToDatabase()
        {
            // Only status, suspension and the job link change, so the database's next run time
            // stays as it was.
            Database.Status = nameof(DatabaseStatus.SyncPending);
            Database.IsSuspended = false;
            Database.BuildJobID = null;
        }
    }

    internal class AlreadyBuildingDecision : EarlyTerminationDecision
    {
        /// <summary>
        /// Produces an AlreadyBuilding result with no error message.
        /// </summary>
        public AlreadyBuildingDecision(EFDatabase database, IClock clock) : base(database,
            BuildStatus.AlreadyBuilding, clock)
        {
        }

        public override void ApplyTerminalStateToDatabase()
        {
            // Intentionally ignoring; don't change the state of the database someone else
            // is actively managing.
        }
    }
}
