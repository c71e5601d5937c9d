/*
 * Link record pairing a user ID with a dashboard ID.
 */
namespace Dorlavex.Master.Models
{
    public interface IUserDashboard
    {
        int UserID { get; set; }
        int DashboardID { get; set;  }
    }
}
