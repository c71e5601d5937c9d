/*
 * A named group; Name is required and limited to 200 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
	public class Group
	{
		public Group() { }

		public int ID { get; set; }

		[Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Name { get; set; }
	}
}
