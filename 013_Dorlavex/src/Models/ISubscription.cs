/*
 * Subscription shape with nullable favourite and dashboard IDs next to their objects, plus owner,
 * schedule, type, next run time and retry count; ID is read-only.
 */
using System;
using Dorlavex.Models.Master;

namespace Dorlavex.Models
{
    public interface ISubscription
    {
        int? FavouriteID { get; set; }
        Favourite Favourite { get; set; }
        int? DashboardID { get; set; }
        Dashboard Dashboard { get; set; }
        int ID { get; }
        DateTime? NextRun { get; set; }
        int RetryCount { get; set; }
        Dorlavex.Master.Models.SubscribeSchedule Schedule { get; set; }
        string Type { get; set; }
        int UserID { get; set; }
        User User { get; set; }
    }
}
