/*
 * A user's scheduled subscription to a favourite or a dashboard, with the fields a scheduled job
 * uses for the next run, retries and unsubscribing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.Master
{
    public class Subscribe : ISubscription
    {
        public int ID { get; set; }

        //user settings
        public int UserID { get; set; }
        public int? FavouriteID { get; set; }
        public int? DashboardID { get; set; }

        public virtual Dashboard Dashboard { get; set; }
        public virtual Favourite Favourite { get; set; }

        //job/scheduler
        public string Type { get; set; }
        public DateTime? NextRun { get; set; }
        public string ScheduleJSON { get; set; }
        public string UnsubscribeToken { get; set; }
        public int RetryCount { get; set; }

        public virtual User User { get; set; }

        /// <summary>
        /// Parsed from ScheduleJSON on every read, so changes to a returned schedule are lost
        /// unless it is assigned back. An empty ScheduleJSON reads as null, and assigning null
        /// clears it. JsonIgnore keeps the schedule from being serialized twice, since it already
        /// appears as ScheduleJSON.
        /// </summary>
        [JsonIgnore]
        public SubscribeSchedule Schedule {
            get => string.IsNullOrEmpty(ScheduleJSON) ? null : SubscribeSchedule.FromJson(ScheduleJSON);
            set => ScheduleJSON = value?.ToJson();
        }
    }
}
