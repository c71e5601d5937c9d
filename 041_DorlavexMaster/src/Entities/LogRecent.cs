namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class LogRecent
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string EntityType { get; set; }
        public int EntityID { get; set; }
        public string Title { get; set; }
        public System.DateTime LastOpened { get; set; }
        public int Count { get; set; }
    
        public virtual EFUser User { get; set; }
    }
}
