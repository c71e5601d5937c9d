/*
 * Maps a dashboard row together with its owner, its last editor, its solution and its four
 * collections of related rows. The constructor fills each collection with an empty set.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A dashboard: lines of widgets, shared with users directly (UserDashboards) or through folders. The layout itself is
	/// kept in Xml.
	/// </summary>
	public partial class Dashboard : Dorlavex.Master.Models.IDashboard
	{
		/// <summary>
		/// Empty sets let code add folders, lines, subscriptions or user links to a new dashboard
		/// without first checking for null.
		/// </summary>
		public Dashboard()
		{
			this.Folders = new HashSet<Folder>();
			this.Lines = new HashSet<Line>();
			this.Subscribes = new HashSet<EFSubscribe>();
			this.UserDashboards = new HashSet<UserDashboard>();
		}

		public int ID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Xml { get; set; }
		/// <summary>
		/// OwnerID and ModifiedByID may be null, and then the matching Owner and ModifiedBy
		/// navigations may be null too.
		/// </summary>
		public Nullable<int> OwnerID { get; set; }
		public Nullable<int> ModifiedByID { get; set; }
		public DateTime ModifiedOn { get; set; }
		public Nullable<int> SolutionID { get; set; }
		public string SolutionItemIdentifier { get; set; }
		public string ExternalID { get; set; }
		public Nullable<DateTime> ExternalIDExpiresOn { get; set; }
		public virtual EFUser Owner { get; set; }
		public virtual EFUser ModifiedBy { get; set; }
		public virtual EFSolution Solution { get; set; }
		public virtual ICollection<Folder> Folders { get; set; }
		public virtual ICollection<Line> Lines { get; set; }
		public virtual ICollection<EFSubscribe> Subscribes { get; set; }
		public virtual ICollection<UserDashboard> UserDashboards { get; set; }
	}
}
