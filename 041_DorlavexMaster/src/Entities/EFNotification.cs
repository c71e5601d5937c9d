using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFNotification
	{
		public EFNotification()
		{
			this.UserNotifications = new HashSet<EFUserNotification>();
		}
	
		public int ID { get; set; }
		public string Detail { get; set; }
		public System.DateTime Moment { get; set; }
		public string EventType { get; set; }
		public string EntityType { get; set; }
		public Nullable<int> EntityID { get; set; }
		public virtual ICollection<EFUserNotification> UserNotifications { get; set; }
	}
	
}
