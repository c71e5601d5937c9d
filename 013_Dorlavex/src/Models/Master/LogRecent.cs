/*
 * Holds, per user, one entity's title, last-opened time and open count.
 * Favourite.GetLogRecentEntry finds a row by EntityType "Alert" or "Favourite" plus EntityID.
 * NumUnreadComments then uses LastOpened as its cut-off.
 */
namespace Dorlavex.Models.Master
{
    using System;
    
    public partial class LogRecent
    {
        public LogRecent()
        {
        }
    
        public int ID { get; set; }
        public int UserID { get; set; }
        public string EntityType { get; set; }
        public int EntityID { get; set; }
        public string Title { get; set; }
        public System.DateTime LastOpened { get; set; }
        public int Count { get; set; }
    
        public virtual User User { get; set; }
    }
}
