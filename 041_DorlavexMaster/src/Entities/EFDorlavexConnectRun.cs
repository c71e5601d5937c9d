using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFDorlavexConnectRun
	{
		public int ID { get; set; }
		public int DorlavexConnectVersionID { get; set; }
		public string ActualChannel { get; set; }
		public string ActualBranch { get; set; }
		public System.DateTimeOffset JobSubmitted { get; set; }
		public Nullable<System.DateTimeOffset> JobStarted { get; set; }
		public Nullable<System.DateTimeOffset> JobFinished { get; set; }
		public string JobID { get; set; }
		public int JobStatus { get; set; }
		public string JobMessage { get; set; }
		public virtual EFDorlavexConnectVersion DorlavexConnectVersion { get; set; }
	}
	
}
