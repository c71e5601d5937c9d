/*
 * Describes a change in a database build's state through a database ID, a status string, a UTC
 * moment and an optional estimated finish time. One constructor builds it from a build result: the
 * status is converted and the result's end time becomes the moment. The factory methods cover
 * queued, building, available and cancelled states, and each stamps the current UTC time.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models;
using Shared.Extensions;
using System;

namespace Dorlavex.Models.Notifications {
    public class DatabaseBuildNotification {
        public DatabaseBuildNotification() { }

        public DatabaseBuildNotification(int databaseID, DatabaseBuildResult databaseBuildResult, Maybe<DateTimeOffset> estimatedBuildFinishTime) {
            DatabaseID = databaseID;
            Status = BuildNotificationStatuses.Convert(databaseBuildResult.Status);
            // Falls back to the current time when the result has no end time, and stores either
            // one as a UTC DateTime.
            Moment = databaseBuildResult.Timings.EndTime.GetValueOrDefault(DateTimeOffset.UtcNow).UtcDateTime;
            // Maybe.None becomes null.
            EstimatedBuildFinishTime = estimatedBuildFinishTime.ToNullable();
        }

        public int DatabaseID { get; set; }
        public DateTime Moment { get; set; }
        public string Status { get; set; }
        public DateTimeOffset? EstimatedBuildFinishTime { get; set; }

        /// <summary>
        /// Queued, Building and Available are literal strings. Cancelled goes through
        /// BuildNotificationStatuses.Convert, as the result-based constructor does.
        /// </summary>
        public static DatabaseBuildNotification DatabaseBuildQueued(int databaseID) {
            return BuildDatabaseNotification(databaseID, "Queued");
        }

        public static DatabaseBuildNotification DatabaseBuildStarted(int databaseID, Maybe<DateTimeOffset> estimatedBuildFinishTime) {
            // Only the started notice carries an estimated finish time; the other factories pass
            // None, so the field stays null.
            return BuildDatabaseNotification(databaseID, "Building", estimatedBuildFinishTime);
        }

        public static DatabaseBuildNotification DatabaseBuildAvailable(int databaseID) {
            return BuildDatabaseNotification(databaseID, "Available");
        }

        public static DatabaseBuildNotification DatabaseBuildCancelled(int databaseID) {
            return BuildDatabaseNotification(databaseID, BuildNotificationStatuses.Convert(BuildStatus.Cancelled));
        }

        private static DatabaseBuildNotification BuildDatabaseNotification(int databaseID, string status) {
            return BuildDatabaseNotification(databaseID, status, Maybe<DateTimeOffset>.None);
        }

        private static DatabaseBuildNotification BuildDatabaseNotification(int databaseID, string status, Maybe<DateTimeOffset> estimatedBuildFinishTime) {
            return new DatabaseBuildNotification() {
                DatabaseID = databaseID,
                Status = status,
                Moment = DateTime.UtcNow,
                EstimatedBuildFinishTime = estimatedBuildFinishTime.ToNullable()
            };
        }
    }
}
