/*
 * Holds the favourite ID, audit and share-deletion flags, and optional target user for a delete.
 */
namespace Dorlavex.Master.Handlers.DeleteFavourite
{
    public class DeleteFavouriteCommand
    {
        public bool DeleteShareIfNotTheOwner { get; set; }
        public int FavouriteID { get; set; }
        public bool WithAudit { get; set; }
        public int? UserToDeleteForId { get; set; }
    }
}
