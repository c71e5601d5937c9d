namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCode("CSharp_DbContext_Types_EF6", "0")]
	public 	partial 	class  AlertCache
	{
		public int ID { get; set; }

		public int UserID { get; set; }

		public int FavouriteID { get; set; }

		public string Status { get; set; }

		public string Value { get; set; }

		public System.DateTime Moment { get; set; }
		public virtual Favourite Favourite { get; set; }
		public virtual EFUser User { get; set; }
	}
}
