/*
 * Entity for a Database row that belongs to an account, with its builds and the dates and counts
 * recorded about it.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Database
    {
        public Database()
        {
            // Builds starts as an empty set, so a new database can take builds before Entity
            // Framework fills the collection.
            Builds = new HashSet<Build>();
        }

        public int ID { get; set; }
        public int AccountID { get; set; }
        public string DatabaseType { get; set; }
        public string IndexType { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsVacuum { get; set; }
        /// <summary>
        /// These dates are nullable; null means the column holds no value.
        /// </summary>
        public DateTime? LastBuilt { get; set; }
        public DateTime? MaxDate { get; set; }
        public DateTime? MinDate { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
        public string SwapMethod { get; set; }
        public string Title { get; set; }
        public int TransactionCount { get; set; }
        public string Version { get; set; }

        public virtual Account Account { get; set; }
        public virtual ICollection<Build> Builds { get; set; }
    }
}
