using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFLogSync
	{
		public int ID { get; set; }
		public Nullable<System.DateTime> Moment { get; set; }
		public string Username { get; set; }
		public string SourceName { get; set; }
		public string Type { get; set; }
		public Nullable<int> ItemCount { get; set; }
		public Nullable<int> WarningCount { get; set; }
		public Nullable<bool> HasError { get; set; }
		public string Error { get; set; }
		public Nullable<System.TimeSpan> Duration { get; set; }
		public string Version { get; set; }
		public string SourceType { get; set; }
		public string SyncFileKey { get; set; }
		public string SyncLogFileKey { get; set; }
	}
	
}
