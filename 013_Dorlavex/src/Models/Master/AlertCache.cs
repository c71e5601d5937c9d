/*
 * Entity row that links one user to one favourite and stores a status text, a value text and the
 * moment it was recorded.
 */
using System;

namespace Dorlavex.Models.Master
{
    public class AlertCache
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int FavouriteID { get; set; }
        public string Status { get; set; }
        public string Value { get; set; }
        public DateTime Moment { get; set; }

        public virtual Favourite Favourite { get; set; }
        public virtual User User { get; set; }
    }
}
