namespace Dorlavex.Master.Entities
{
	using System.Collections.Generic;
	
	[System.CodeDom.Compiler.GeneratedCode("CSharp_DbContext_Types_EF6", "0")]
	public 	partial 	class  Calendar
	{
		public Calendar()
		{
			this.WorkingDays = new System.Collections.Generic.HashSet<WorkingDay>();
		}
		public int ID { get; set; }

		public string Name { get; set; }
		public virtual System.Collections.Generic.ICollection<WorkingDay> WorkingDays { get; set; }
	}
}
