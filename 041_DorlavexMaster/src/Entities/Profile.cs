namespace Dorlavex.Master.Entities
{
	using System.Collections.Generic;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Profile
    {
        public Profile()
        {
            this.ProfileSettings = new HashSet<ProfileSetting>();
            this.Users = new HashSet<EFUser>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsUserProfile { get; set; }
        public bool IsSystemProfile { get; set; }
    
        public virtual ICollection<ProfileSetting> ProfileSettings { get; set; }
        public virtual ICollection<EFUser> Users { get; set; }
    }
}
