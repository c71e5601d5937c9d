/*
 * A named kind of custom period, with optional sync item and sync source names of up to 100
 * characters each.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class CustomPeriodType
    {
        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }

        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string SyncItemName { get; set; }

        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string SyncSourceName { get; set; }
    }
}
