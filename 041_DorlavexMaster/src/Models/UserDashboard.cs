/*
 * Links a user to a dashboard, with a nullable IsNew flag and the related User object.
 */
namespace Dorlavex.Master.Models
{
    public class UserDashboard
    {
        public int DashboardID { get; set; }
        public bool? IsNew { get; set; }
        public int UserID { get; set; }
        public virtual User User { get; set; }
    }
}
