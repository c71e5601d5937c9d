namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class ProfileSetting
    {
        public int ID { get; set; }
        public Nullable<int> ProfileID { get; set; }
        public string Name { get; set; }
        public bool Value { get; set; }
    
        public virtual Profile Profile { get; set; }
    }
}
