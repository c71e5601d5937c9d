/*
 * A user's subscription, optionally tied to a dashboard and a favourite, with a type, retry count,
 * next run time and a schedule held as an object.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Subscribe
    {
        public int? DashboardID { get; set; }

        public int? FavouriteID { get; set; }

        public int ID { get; set; }

        public DateTime? NextRun { get; set; }
        public int RetryCount { get; set; }
        public SubscribeSchedule Schedule { get; set; }
        /// <summary>
        /// Left out of JSON output; reading serializes Schedule, or gives null when Schedule is
        /// null, and setting re-parses, with null, empty or whitespace text giving a null Schedule.
        /// </summary>
        [JsonIgnore]
        [Required]
        public string ScheduleJSON
        {
            get => Schedule?.ToJson();
            set => Schedule = string.IsNullOrEmpty(value) ? null : Models.SubscribeSchedule.FromJson(value);
        }
        [Required]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }

        public string UnsubscribeToken { get; set; }

        [Required]
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int UserID { get; set; }
    }
}
