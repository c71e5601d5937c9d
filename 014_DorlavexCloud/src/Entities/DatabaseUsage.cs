/*
 * Entity for a DatabaseUsage row: counts recorded for one database and contact at a moment. Unlike
 * DashboardUsage, the contact is required here.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class DatabaseUsage
    {
        public int ID { get; set; }
        public int ContactID { get; set; }
        public int DatabaseID { get; set; }
        public int Count { get; set; }
        public int GeocodeCount { get; set; }
        public int MapCount { get; set; }
        public DateTime Moment { get; set; }
    }
}
