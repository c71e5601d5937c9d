namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class UserMeasureFormatting
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int DatabaseID { get; set; }
        public string Measure { get; set; }
        public string FormatString { get; set; }
        public bool IsVisible { get; set; }
        public Nullable<int> Sequence { get; set; }
    
        public virtual EFDatabase Database { get; set; }
        public virtual EFUser User { get; set; }
    }
}
