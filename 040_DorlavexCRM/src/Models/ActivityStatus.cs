using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// Represents a CRM ActivityStatus.
    /// </summary>
    public class ActivityStatus
    {
        /// <summary>
        /// Gets or sets the ID of this ActivityStatus.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets whether this is the default ActivityStatus.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets whether this is a resolved ActivityStatus.
        /// </summary>
        public bool IsResolved { get; set; }

        /// <summary>
        /// Gets or sets the Name of this ActivityStatus.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
