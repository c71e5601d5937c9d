using System;
using System.CodeDom.Compiler;
using Dorlavex.Master.Helpers.Settings;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFSetting : ISetting
	{		
		public int ID { get; set; }
		public Nullable<int> UserID { get; set; }
		public Nullable<int> DatabaseID { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public string Salt { get; set; }
		public bool IsEncrypted { get; set; }
		public string ChangedBy { get; set; }
		public string Comment { get; set; }
		public virtual EFDatabase Database { get; set; }
		public virtual EFUser User { get; set; }
	}
	
	public class UserSetting
	{
	    public UserSetting()
	    {
	        
	    }
	        public int UserID { get; set; }
	        public string Setting { get; set; }
	        public string Value { get; set; }
	           
	}
	
}
