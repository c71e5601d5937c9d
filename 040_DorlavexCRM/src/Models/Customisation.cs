/*
 * Describes a customisation. Name and RelatedEntity must be non-blank and at most 50 characters,
 * and Type must be non-blank and at most 32, so a 33-character Type fails with MAX_LENGTH:32.
 * Description is optional up to 250 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    public class Customisation
    {
        [MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Description { get; set; }

        public int ID { get; set; }

        public bool IsEditable { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string RelatedEntity { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(32, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }
    }
}
