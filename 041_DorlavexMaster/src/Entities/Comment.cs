namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCode("CSharp_DbContext_Types_EF6", "0")]
	public 	partial 	class  Comment
	{
		public int ID { get; set; }

		public int CreatedByID { get; set; }

		public DateTime CreatedOn { get; set; }

		public Nullable<int> FavouriteID { get; set; }

		public Nullable<int> DashboardID { get; set; }

		public string Payload { get; set; }

		public string Text { get; set; }

		public virtual Dashboard Dashboard { get; set; }

		public virtual Favourite Favourite { get; set; }

		public virtual EFUser User { get; set; }
	}
}
