/*
 * Link record pairing a folder ID with a user ID.
 */
namespace Dorlavex.Master.Models
{
    public interface IUserFolder
    {
        int FolderID { get; set; }
        int UserID { get; set; }
    }
}
