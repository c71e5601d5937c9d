using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFSubscribe
	{
		public int ID { get; set; }
		public int UserID { get; set; }
		public Nullable<int> FavouriteID { get; set; }
		public Nullable<int> DashboardID { get; set; }
		public string Type { get; set; }
		public Nullable<System.DateTime> NextRun { get; set; }
		public string ScheduleJSON { get; set; }
		public string UnsubscribeToken { get; set; }
		public int RetryCount { get; set; }
		public virtual Dashboard Dashboard { get; set; }
		public virtual Favourite Favourite { get; set; }
		public virtual EFUser User { get; set; }
	}
	
}
