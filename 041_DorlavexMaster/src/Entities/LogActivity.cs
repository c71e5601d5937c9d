namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class LogActivity
    {
        public int ID { get; set; }
        public System.DateTime Date { get; set; }
        public Nullable<int> UserID { get; set; }
        public Nullable<int> DatabaseID { get; set; }
        public Nullable<int> Count { get; set; }
        public Nullable<int> DashboardID { get; set; }
        public int MapCount { get; set; }
        public int GeocodeCount { get; set; }
    
        public virtual Dashboard Dashboard { get; set; }
        public virtual EFDatabase Database { get; set; }
        public virtual EFUser User { get; set; }
    }
}
