using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// Represents a CRM ActivityCallType.
    /// </summary>
    public class ActivityCallType
    {
        /// <summary>
        /// Gets or sets the ID of this ActivityCallType.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the Name of this ActivityCallType.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
