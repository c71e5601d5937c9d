/*
 * Links a user to a favourite, with a New flag and the related User object.
 */
namespace Dorlavex.Master.Models
{
    using System.ComponentModel.DataAnnotations;

    public class UserFavourite
    {
        public int FavouriteID { get; set; }
        public bool New { get; set; }
        public int UserID { get; set; }
        public virtual User User { get; set; }
    }
}
