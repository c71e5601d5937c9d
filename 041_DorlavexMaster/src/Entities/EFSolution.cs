using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFSolution
	{
		public EFSolution()
		{
			this.Dashboards = new HashSet<Dashboard>();
			this.Databases = new HashSet<EFDatabase>();
			this.Exports = new HashSet<EFCustomAction>();
			this.Favourites = new HashSet<Favourite>();
			this.SolutionSources = new HashSet<EFSolutionSource>();
			this.CustomPeriodTypes = new HashSet<CustomPeriodType>();
			this.DorlavexConnects = new HashSet<EFDorlavexConnect>();
		}
	
		public int ID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int OwnerID { get; set; }
		public System.DateTime InstallDate { get; set; }
		public System.DateTime VersionDate { get; set; }
		public bool Linked { get; set; }
		public string MappingJson { get; set; }
		public virtual ICollection<Dashboard> Dashboards { get; set; }
		public virtual ICollection<EFDatabase> Databases { get; set; }
		public virtual ICollection<EFCustomAction> Exports { get; set; }
		public virtual ICollection<Favourite> Favourites { get; set; }
		public virtual EFUser Owner { get; set; }
		public virtual ICollection<EFSolutionSource> SolutionSources { get; set; }
		public virtual ICollection<CustomPeriodType> CustomPeriodTypes { get; set; }
		public virtual ICollection<EFDorlavexConnect> DorlavexConnects { get; set; }
	}
	
}
