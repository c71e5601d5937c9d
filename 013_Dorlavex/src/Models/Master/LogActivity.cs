/*
 * Records activity for a date, with an optional user, database and dashboard, an optional count,
 * and map and geocode counts.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogActivity
    {
        public LogActivity()
        {
        }

        public int ID { get; set; }
        public System.DateTime Date { get; set; }
        /// <summary>
        /// These IDs and Count are nullable, so a row may concern only some of them. MapCount and
        /// GeocodeCount always hold a number.
        /// </summary>
        public Nullable<int> UserID { get; set; }
        public Nullable<int> DatabaseID { get; set; }
        public Nullable<int> Count { get; set; }
        public Nullable<int> DashboardID { get; set; }
        public int MapCount { get; set; }
        public int GeocodeCount { get; set; }

        public virtual Database Database { get; set; }
		public virtual User User { get; set; }
        public virtual Dashboard Dashboard { get; set; }
    }
}
