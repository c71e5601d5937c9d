using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFLogSubscription
	{
		public int ID { get; set; }
		public System.DateTime Moment { get; set; }
		public int SubscribeID { get; set; }
		public string Username { get; set; }
		public string Database { get; set; }
		public string Favourite { get; set; }
		public string ExportType { get; set; }
		public string Email { get; set; }
		public int AttachmentSize { get; set; }
		public bool HasSent { get; set; }
		public string Error { get; set; }
		public string Dashboard { get; set; }
	}
	
}
