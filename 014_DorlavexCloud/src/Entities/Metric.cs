/*
 * Entity for a Metric row: a named count recorded for an account at a moment, with product, group
 * and detail text.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Metric
    {
        public int ID { get; set; }
        public int AccountID { get; set; }
        /// <summary>
        /// A metric need not belong to a contact.
        /// </summary>
        public int? ContactID { get; set; }
        public int Count { get; set; }
        public string Detail { get; set; }
        public string Group { get; set; }
        public DateTime Moment { get; set; }
        public string Name { get; set; }
        public string Product { get; set; }

        public virtual Account Account { get; set; }
    }
}
