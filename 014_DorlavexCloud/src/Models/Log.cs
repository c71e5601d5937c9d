/*
 * Holds one log entry: when it happened, its type and detail, and the component, subdomain,
 * organisation and username it concerns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
	public class Log
	{
		public Log() { }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Component { get; set; }

		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		public string Detail { get; set; }

		public int ID { get; set; }

		public DateTime Moment { get; set; }

		public int? OrganisationID { get; set; }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Subdomain { get; set; }

		[Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Type { get; set; }

		/// <summary>
		/// AllowEmptyStrings lets an empty Username pass the Required check, so only null fails it.
		/// </summary>
		[Required(ErrorMessage = "REQUIRED_PROPERTY", AllowEmptyStrings = true), MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Username { get; set; }
	}
}
