/*
 * Links a user to a folder, with an optional Sequence.
 */
namespace Dorlavex.Master.Models
{
    using System.ComponentModel.DataAnnotations;

    public class UserFolder
    {
        public int FolderID { get; set; }
        public int? Sequence { get; set; }
        public int UserID { get; set; }
    }
}
