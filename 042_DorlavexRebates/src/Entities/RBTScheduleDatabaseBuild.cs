/*
 * Entity linking a schedule to an optional database id, one row per entry.
 */
namespace Dorlavex.Rebates.Entities
{
    public class RBTScheduleDatabaseBuild
    {
        public int ScheduleID { get; set; }
        public int ID { get; set; }
        public int? DatabaseId { get; set; }
        public virtual RBTSchedule RBTSchedule { get; set; }
    }
}
