using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFSlide
	{
		public EFSlide()
		{
			this.PresentationWidgets = new HashSet<EFPresentationWidget>();
		}
	
		public int ID { get; set; }
		public int PresentationID { get; set; }
		public int Position { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public virtual EFPresentation Presentation { get; set; }
		public virtual ICollection<EFPresentationWidget> PresentationWidgets { get; set; }
	}
	
}
