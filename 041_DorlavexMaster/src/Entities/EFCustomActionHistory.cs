/*
 * Keeps one saved copy of a custom action's code, with the user's ID and name, a comment and the
 * time of the change.
 */
using System;

namespace Dorlavex.Master.Entities
{
	public partial class EFCustomActionHistory
	{
		public int ID { get; set; }
		public int CustomActionID { get; set; }
		public string Code { get; set; }
		public string Username { get; set; }
		public int UserID { get; set; }
		public string Comment { get; set; }
		public DateTime ModifiedOn { get; set; }
	}
}
