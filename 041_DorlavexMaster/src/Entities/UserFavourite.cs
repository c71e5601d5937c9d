namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class UserFavourite
    {
        public int UserID { get; set; }
        public int FavouriteID { get; set; }
        public Nullable<bool> New { get; set; }
    
        public virtual Favourite Favourite { get; set; }
        public virtual EFUser User { get; set; }
    }
}
