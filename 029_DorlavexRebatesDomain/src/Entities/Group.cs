/*
 * Plain data for a described group that belongs to a setup.
 */
namespace Dorlavex.Rebates.Domain.Entities
{
    public class Group
    {
        public string Description { get; set; }
        public int ID { get; set; }
        public int SetupID { get; set; }
    }
}
