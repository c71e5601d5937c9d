namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class UserDashboard : Dorlavex.Master.Models.IUserDashboard
    {
        public int UserID { get; set; }
        public int DashboardID { get; set; }
        public Nullable<bool> IsNew { get; set; }
    
        public virtual Dashboard Dashboard { get; set; }
        public virtual EFUser User { get; set; }
    }
}
