/*
 * Audit entry recording an administrator (required), user name, database name, type, field and
 * action, with the value before and after. Length-limited fields report MAX_LENGTH with the limit
 * placed at {1}; for example Field longer than 50 gives "MAX_LENGTH:50".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Logging audit table
    /// </summary>
    public class LogAudit
    {
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Action { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Administrator { get; set; }

        [MaxLength(150, ErrorMessage="MAX_LENGTH:{1}")]
        public string DatabaseName { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Field { get; set; }

        public int ID { get; set; }

        public DateTime Moment { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Type { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Username { get; set; }

        /// <summary>
        /// ValueFrom and ValueTo have no length limit, unlike the other text fields.
        /// </summary>
        public string ValueFrom { get; set; }

        public string ValueTo { get; set; }
    }
}
