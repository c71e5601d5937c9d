/*
 * Activity counters for a date, optionally tied to a user, database and dashboard, with
 * non-nullable geocode and map counts and an optional general count.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Logging Activity table
    /// </summary>
    public class LogActivity
    {
        public int? Count { get; set; }

        public int? DashboardID { get; set; }

        public int? DatabaseID { get; set; }

        public DateTime Date { get; set; }

        public int GeocodeCount { get; set; }

        public int ID { get; set; }

        public int MapCount { get; set; }

        public int? UserID { get; set; }
    }
}
