/*
 * An ISubscription held entirely in memory with settable members and an ID fixed at 0. It carries
 * the favourite or dashboard, schedule and user that the subscription senders read.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dashboard = Dorlavex.Models.Master.Dashboard;
using Favourite = Dorlavex.Models.Master.Favourite;
using User = Dorlavex.Models.Master.User;

namespace Dorlavex.Models.Subscriptions
{
    public class TestSubscription : ISubscription
    {
        public Favourite Favourite { get; set; }
        public int? FavouriteID { get; set; }
        public int ID => 0;
        public DateTime? NextRun { get; set; }
        public int RetryCount { get; set; }
        public SubscribeSchedule Schedule { get; set; }
        public TimeSpan Time { get; set; }
        public string Type { get; set; }
        public User User { get; set; }

        /// <summary>
        /// UserID goes through GlobalIdentifierConverter for UserId when written to or read from
        /// JSON.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int UserID { get; set; }
        public int? DashboardID { get; set; }
        public Dashboard Dashboard { get; set; }
    }
}
