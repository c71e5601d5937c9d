using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFVersion
	{
		public int ID { get; set; }
		public int Number { get; set; }
		public string Project { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public int DatabaseID { get; set; }
		public Nullable<int> UserID { get; set; }
		public string ChangeLogs { get; set; }
		public string ModifiedBy { get; set; }
		public string Comment { get; set; }
		public virtual EFDatabase Database { get; set; }
		public virtual EFUser User { get; set; }
	}
	
}
