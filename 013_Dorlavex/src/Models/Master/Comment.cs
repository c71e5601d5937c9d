/*
 * Entity for a comment written by one user, with text and a payload. Nullable keys let it attach
 * to a favourite, a dashboard, both or neither.
 */
using System;

namespace Dorlavex.Models.Master
{
    public class Comment
    {
        public int ID { get; set; }
        public int CreatedByID { get; set; }
        public DateTime CreatedOn { get; set; }
        public int? FavouriteID { get; set; }
        public int? DashboardID { get; set; }
        public string Payload { get; set; }
        public string Text { get; set; }

        public virtual Dashboard Dashboard { get; set; }
        public virtual Favourite Favourite { get; set; }
        public virtual User CreatedByUser { get; set; }
    }
}
