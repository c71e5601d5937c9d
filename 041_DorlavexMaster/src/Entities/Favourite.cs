using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class Favourite
	{

		public Favourite()
		{
			this.Folders = new HashSet<Folder>();
			this.AlertCaches = new HashSet<AlertCache>();
			this.Comments = new HashSet<Comment>();
			this.Subscribes = new HashSet<EFSubscribe>();
			this.UserFavourites = new HashSet<UserFavourite>();
		}
		public int ID { get; set; }
		public Nullable<int> OwnerID { get; set; }
		public string Name { get; set; }
		public int DatabaseID { get; set; }
		public string Xml { get; set; }
		public string ReportProcedure { get; set; }
		public Nullable<int> Sequence { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public Nullable<int> SolutionID { get; set; }
		public string SolutionItemIdentifier { get; set; }
		public string ExternalID { get; set; }
		public Nullable<System.DateTime> ExternalIDExpiresOn { get; set; }

		public virtual ICollection<Folder> Folders { get; set; }
		public virtual ICollection<AlertCache> AlertCaches { get; set; }
		public virtual ICollection<Comment> Comments { get; set; }
		public virtual EFDatabase Database { get; set; }
		public virtual EFUser Owner { get; set; }
		public virtual ICollection<EFSubscribe> Subscribes { get; set; }
		public virtual ICollection<UserFavourite> UserFavourites { get; set; }
		public virtual EFSolution Solution { get; set; }
	}
	
}
