/*
 * Stores a user's format string and visibility for one measure in one database, with an optional
 * Sequence; FormatString allows 100 characters and Measure 50, and both are required.
 */
using Dorlavex.Query;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class UserMeasureFormatting : IUserMeasureFormatting
    {
        public int DatabaseID { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string FormatString { get; set; }
        public int ID { get; set; }
        public bool IsVisible { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Measure { get; set; }
        public int? Sequence { get; set; }
        public int UserID { get; set; }
    }
}
