using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// Represents a CRM ActivityType.
    /// </summary>
    public class ActivityType
    {
        /// <summary>
        /// Gets or sets the Icon of this ActivityType.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the ID of this ActivityType.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the Name of this ActivityType.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
