namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Session
    {
        public System.Guid Token { get; set; }
        public int UserID { get; set; }
        public System.DateTime SessionStart { get; set; }
        public Nullable<System.DateTime> SessionEnd { get; set; }
        public string Application { get; set; }
        public string Principal { get; set; }
    
        public virtual EFUser User { get; set; }
    }
}
