using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFDorlavexConnectVersion
	{
		public EFDorlavexConnectVersion()
		{
			this.DorlavexConnectRuns = new HashSet<EFDorlavexConnectRun>();
		}
	
		public int ID { get; set; }
		public int DorlavexConnectID { get; set; }
		public Nullable<int> PreviousVersionID { get; set; }
		public int Version { get; set; }
		public string Comment { get; set; }
		public System.DateTimeOffset ModifiedAt { get; set; }
		public Nullable<int> ModifiedBy { get; set; }
		public string Channel { get; set; }
		public string Branch { get; set; }
		public string Bundle { get; set; }
		public string Configuration { get; set; }
		public string Parameters { get; set; }
		public virtual ICollection<EFDorlavexConnectRun> DorlavexConnectRuns { get; set; }
		public virtual EFDorlavexConnect DorlavexConnect { get; set; }
		public virtual EFUser User { get; set; }
	}
	
}
