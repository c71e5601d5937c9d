namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class UserFolder : Dorlavex.Master.Models.IUserFolder
    {
        public int UserID { get; set; }
        public int FolderID { get; set; }
        public Nullable<int> Sequence { get; set; }
    
        public virtual Folder Folder { get; set; }
        public virtual EFUser User { get; set; }
    }
}
