using Newtonsoft.Json;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// When and how often a subscription runs. Validation comes from the data annotations on these
    /// properties.
    /// </summary>
    public class SubscribeSchedule
    {
        /// <summary>
        /// Gets a value indicating the statuses that are to be matched, if alerting is enabled.
        /// </summary>
        public List<string> AlertStatuses { get; set; }

        /// <summary>
        /// Gets the day of the month.
        /// </summary>
        public int? DayOfMonth { get; set; }

        /// <summary>
        /// Gets a value indicating how often the subscription will run.
        /// </summary>
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Frequency { get; set; }

        public bool SuppressOnEmptyResult { get; set; }

        /// <summary>
        /// Gets the time of day.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public TimeSpan? Time { get; set; }

        /// <summary>
        /// Blank or whitespace-only input returns null rather than throwing. Malformed JSON still
        /// throws from Json.NET.
        /// </summary>
        public static SubscribeSchedule FromJson(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<SubscribeSchedule>(json);
        }

        /// <summary>
        /// Returns true if the subscription is scheduled on Scheduled DB Build. There is no need for the Time property
        /// in that case.
        /// </summary>
        public bool IsOnScheduledDatabaseBuild() => Frequency == SubscriptionSchedule.Frequencies.ON_SCHEDULED_DATABASE_BUILD;

        /// <summary>
        /// Serialises every public property, including null ones.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns one message per failed annotation. An empty list means the schedule is valid.
        /// </summary>
        public List<Message> Validate()
        {
            var context = new ValidationContext(this);
            var results = new List<ValidationResult>();
            // Without validateAllProperties, only Required attributes are checked, so the
            // MaxLength on Frequency is not enforced here.
            var valid = Validator.TryValidateObject(this, context, results);

            var messages = new List<Message>();
            if (!valid)
            {
                foreach (var error in results)
                {
                    // The member name can be null when a result names no member.
                    messages.Add(new Message(error.MemberNames.FirstOrDefault(), error.ErrorMessage));
                }
            }

            return messages;
        }
    }

    /// <summary>
    /// Holds the Frequency string constants that schedules compare against.
    /// </summary>
    public class SubscriptionSchedule
    {
        public static class Frequencies
        {
            public const string DAILY = "Daily";

            public const string MONTHLY = "Monthly";

            /// <summary>
            /// Triggers after a scheduled DB Build is run.
            /// </summary>
            public const string ON_SCHEDULED_DATABASE_BUILD = "OnScheduledDatabaseBuild";
        }
    }
}
