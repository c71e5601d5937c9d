/*
 * Dashboard with an ID, a name and a nullable owner ID.
 */
namespace Dorlavex.Master.Models
{
    public interface IDashboard
    {
        int ID { get; set; }

        int? OwnerID { get; set; }

        string Name { get; set; }
    }
}
