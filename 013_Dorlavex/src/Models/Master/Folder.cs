/*
 * Names a folder that holds dashboards and favourites and links to users through UserFolder rows.
 * It carries two nullable flags, CanAcceptPost and NativeDashboard, where null is a third state
 * besides true and false.
 */
namespace Dorlavex.Models.Master
{
    using System.Collections.Generic;
    
    public partial class Folder
    {
        /// <summary>
        /// Collections start empty so links can be added at once.
        /// </summary>
        public Folder()
        {
            this.UserFolders = new HashSet<UserFolder>();
            this.Dashboards = new HashSet<Dashboard>();
            this.Favourites = new HashSet<Favourite>();
        }
        public int ID { get; set; }
        public string Name { get; set; }
        public bool? CanAcceptPost { get; set; }
        public bool? NativeDashboard { get; set; }

        public virtual ICollection<UserFolder> UserFolders { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<Favourite> Favourites { get; set; }
    }
}
