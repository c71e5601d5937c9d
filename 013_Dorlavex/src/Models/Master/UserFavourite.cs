/*
 * Links a user to a favourite, with a nullable IsNew flag and navigation properties to both.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public class UserFavourite
    {
        public int UserID { get; set; }
        public int FavouriteID { get; set; }
        public Nullable<bool> IsNew { get; set; }

        public virtual Favourite Favourite { get; set; }
        public virtual User User { get; set; }
    }
}
