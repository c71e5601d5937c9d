namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Offline
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public System.DateTime Moment { get; set; }
        public string Filename { get; set; }
    
        public virtual EFUser User { get; set; }
    }
}
