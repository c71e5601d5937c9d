/*
 * Logs one query: when, its type, user, database, mode, dimension, selections, period, kind, chart
 * and an integer Time, all kept as plain text apart from Time.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogQuery
    {
        public LogQuery()
        {
        }

        public int ID { get; set; }
        public System.DateTime Moment { get; set; }
        public string Type { get; set; }
        public string Username { get; set; }
        public string DatabaseName { get; set; }
        public string Mode { get; set; }
        public string Dimension { get; set; }
        public string Selections { get; set; }
        public string Period { get; set; }
        public string Kind { get; set; }
        /// <summary>
        /// Time is the only number here.
        /// </summary>
        public int Time { get; set; }
        public string Chart { get; set; }
        public string Database { get; set; }
    }
}
