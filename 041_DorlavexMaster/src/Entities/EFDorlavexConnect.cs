using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFDorlavexConnect
	{
		public EFDorlavexConnect()
		{
			this.DorlavexConnectVersions = new HashSet<EFDorlavexConnectVersion>();
			this.ConnectorParameters = new HashSet<EFConnectorParameter>();
			this.Users = new HashSet<EFUser>();
		}
	
		public int ID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public Nullable<System.DateTimeOffset> NextRun { get; set; }
		public string Schedule { get; set; }
		public Nullable<int> SolutionID { get; set; }
		public string SolutionItemIdentifier { get; set; }
		public virtual ICollection<EFDorlavexConnectVersion> DorlavexConnectVersions { get; set; }
		public virtual EFSolution Solution { get; set; }
		public virtual ICollection<EFConnectorParameter> ConnectorParameters { get; set; }
		public virtual ICollection<EFUser> Users { get; set; }
	}
	
}
