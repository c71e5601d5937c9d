/*
 * A named on/off setting; ProfileID is nullable, so a setting need not belong to any profile.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
	public class ProfileSetting
	{
		public int ID { get; set; }
		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Name { get; set; }
		public int? ProfileID { get; set; }
		public bool Value { get; set; }
	}
}
