/*
 * A required name of at most 50 characters, with two flags that mark the profile as a system
 * profile, a user profile, both or neither.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Profile
    {
        public int ID { get; set; }
        public bool IsSystemProfile { get; set; }
        public bool IsUserProfile { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
