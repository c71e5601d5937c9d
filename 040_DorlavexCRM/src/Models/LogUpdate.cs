/*
 * Log entry tied to an update by UpdateID, with a moment and free detail text. Title and Type must
 * be non-blank and at most 100 characters, while Detail has no limit.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    public class LogUpdate
    {
        public string Detail { get; set; }

        public int ID { get; set; }

        public DateTime Moment { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Title { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }

        public int UpdateID { get; set; }
    }
}
