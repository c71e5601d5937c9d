/*
 * Plain data for a note on a rule, with its author, text and the time it was added.
 */
using System;

namespace Dorlavex.Rebates.Domain.Entities {
	public class Comment : IHasId{
		public string AddedBy { get; set; }
		public string Body { get; set; }
		public DateTime DateAdded { get; set; }
		public int Id { get; set; }
		public int RuleId { get; set; }
	}
}
