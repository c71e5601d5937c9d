/*
 * Links a user to a folder, with an optional Sequence value and navigation properties to both.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public class UserFolder
    {
        public int UserID { get; set; }
        public int FolderID { get; set; }
        public Nullable<int> Sequence { get; set; }

        public virtual Folder Folder { get; set; }
        public virtual User User { get; set; }
    }
}
