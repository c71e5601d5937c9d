/*
 * Join entity linking one user to one dashboard by their IDs, with an optional IsNew flag.
 */
namespace Dorlavex.Models.Master
{
    public class UserDashboard
    {
        public int UserID { get; set; }
        public int DashboardID { get; set; }
        public bool? IsNew { get; set; }

        public virtual Dashboard Dashboard { get; set; }
        public virtual User User { get; set; }
    }
}
