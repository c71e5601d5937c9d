/*
 * Links a user ID to an entity given by its text ID and type, with the time it was last updated.
 */
using System;

namespace Dorlavex.Master.Entities
{
	public partial class EFBookmark
	{
		public int ID { get; set; }
		public string EntityId { get; set; }
		public string EntityType { get; set; }
		public int UserId { get; set; }
		public DateTime LastUpdated { get; set; }
	}
}
