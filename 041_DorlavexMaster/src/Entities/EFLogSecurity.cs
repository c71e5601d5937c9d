using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFLogSecurity
	{
		public int ID { get; set; }
		public Nullable<System.DateTime> Moment { get; set; }
		public string Type { get; set; }
		public string Detail { get; set; }
		public string Level { get; set; }
	}
	
}
