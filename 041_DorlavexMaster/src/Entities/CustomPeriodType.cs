namespace Dorlavex.Master.Entities
{
	using System.Collections.Generic;
	
	[System.CodeDom.Compiler.GeneratedCode("CSharp_DbContext_Types_EF6", "0")]
	public 	partial 	class  CustomPeriodType
	{
		public CustomPeriodType()
		{
			this.CustomPeriods = new System.Collections.Generic.HashSet<CustomPeriod>();
			this.Solutions = new System.Collections.Generic.HashSet<EFSolution>();
		}
		public int ID { get; set; }

		public string Name { get; set; }

		public string SyncSourceName { get; set; }

		public string SyncItemName { get; set; }
		
		public virtual System.Collections.Generic.ICollection<CustomPeriod> CustomPeriods { get; set; }
		public virtual System.Collections.Generic.ICollection<EFSolution> Solutions { get; set; }
	}
}
