namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCode("CSharp_DbContext_Types_EF6", "0")]
	public 	partial 	class  CustomView
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public int DatabaseID { get; set; }

		public Nullable<int> OwnerID { get; set; }

		public string Dimension { get; set; }

		public string XML { get; set; }

		public DateTime ModifiedOn { get; set; }

		public virtual EFDatabase Database { get; set; }

		public virtual EFUser User { get; set; }
	}
}
