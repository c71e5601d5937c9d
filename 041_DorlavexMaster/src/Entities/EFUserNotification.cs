using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFUserNotification
	{
		public int UserID { get; set; }
		public int NotificationID { get; set; }
		public bool HasSent { get; set; }
		public Nullable<System.DateTime> ReadMoment { get; set; }
		public virtual EFNotification Notification { get; set; }
		public virtual EFUser User { get; set; }
	}
	
}
