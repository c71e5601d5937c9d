namespace Dorlavex.Master.Entities
{
	using System;
	using System.Collections.Generic;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Folder : Dorlavex.Master.Models.IFolder<Dashboard>
    {
        public Folder()
        {
            this.UserFolders = new HashSet<UserFolder>();
            this.Dashboards = new HashSet<Dashboard>();
            this.Favourites = new HashSet<Favourite>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public Nullable<bool> CanAcceptPost { get; set; }
        public Nullable<bool> NativeDashboard { get; set; }
    
        public virtual ICollection<UserFolder> UserFolders { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<Favourite> Favourites { get; set; }
    }
}
