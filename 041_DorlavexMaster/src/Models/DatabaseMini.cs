/*
 * A lighter form of Database carrying its identity, title, type, build schedule JSON and last
 * verified time.
 */
using System;

namespace Dorlavex.Master.Models
{
    public class DatabaseMini
    {
        public string BuildScheduleJSON { get; set; }

        public int ID { get; set; }

        public Guid GlobalID { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public DatabaseType Type { get; set; }

        public DateTimeOffset? LastVerified { get; set; }
    }
}
