using System;
using System.CodeDom.Compiler;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFUserDatabase : IUserDatabaseModel
	{
		public int UserID { get; set; }
		public int DatabaseID { get; set; }
		public Nullable<int> DefaultPeriodID { get; set; }
		public string RestrictionXml { get; set; }
		public Nullable<int> Sequence { get; set; }
		public string SubDatabaseName { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public virtual EFDatabase Database { get; set; }
		public virtual DefinedPeriod DefaultPeriod { get; set; }
		public virtual EFUser User { get; set; }
	}
	
}
