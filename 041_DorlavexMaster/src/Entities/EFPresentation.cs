using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFPresentation
	{
		public EFPresentation()
		{
			this.Slides = new HashSet<EFSlide>();
		}
	
		public int ID { get; set; }
		public int OwnerID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int ModifiedByID { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public virtual EFUser ModifiedBy { get; set; }
		public virtual EFUser Owner { get; set; }
		public virtual ICollection<EFSlide> Slides { get; set; }
	}
	
}
