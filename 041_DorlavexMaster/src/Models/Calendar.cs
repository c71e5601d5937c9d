/*
 * Named calendar entry whose required name is limited to 50 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Calendar
    {
        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
