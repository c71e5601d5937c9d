using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFParameter
	{
		public int ID { get; set; }
		public int CustomActionID { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public bool IsRequired { get; set; }
		public string Lookup { get; set; }
		public string Value { get; set; }
		public Nullable<int> Sequence { get; set; }
		public string Title { get; set; }
		public virtual EFCustomAction CustomAction { get; set; }
	}
	
}
