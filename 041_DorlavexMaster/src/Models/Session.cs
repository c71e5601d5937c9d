/*
 * Records a user's session in an application: a start, a nullable end, a GUID key and an optional
 * attached Principal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Master.Security;

namespace Dorlavex.Master.Models
{
	public class Session
	{
		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Application { get; set; }
		public DateTime? End { get; set; }
		public Guid ID { get; set; }
		public DateTime Start { get; set; }
		public int UserID { get; set; }

		public Principal? Principal { get; set; }
	}
}
