using System;
using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFPresentationWidget
	{
		public int ID { get; set; }
		public int SlideID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Type { get; set; }
		public Nullable<int> DatabaseID { get; set; }
		public string Json { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public virtual EFDatabase Database { get; set; }
		public virtual EFSlide Slide { get; set; }
	}
	
}
