/*
 * Entity for a DashboardUsage row: a count for one dashboard at a moment, with an optional
 * contact.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class DashboardUsage
    {
        public int ID { get; set; }
        public int? ContactID { get; set; }
        public int DashboardID { get; set; }
        public int Count { get; set; }
        public DateTime Moment { get; set; }
    }
}
