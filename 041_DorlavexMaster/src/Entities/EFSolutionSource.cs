using System.CodeDom.Compiler;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFSolutionSource
	{
		public int ID { get; set; }
		public int SolutionID { get; set; }
		public int SourceID { get; set; }
		public virtual EFSolution Solution { get; set; }
	}
	
}
