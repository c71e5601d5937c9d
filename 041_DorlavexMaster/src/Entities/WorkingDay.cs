namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class WorkingDay
    {
        public int ID { get; set; }
        public int CalendarID { get; set; }
        public System.DateTime Day { get; set; }
        public Nullable<decimal> Value { get; set; }
    
        public virtual Calendar Calendar { get; set; }
    }
}
