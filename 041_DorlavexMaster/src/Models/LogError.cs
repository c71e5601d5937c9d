/*
 * Error log entry holding when it happened, its type, and the browser, host name, URL, user name
 * and unlimited detail text that accompany it. Text limits are 100 for browser and host, 250 for
 * URL, and 50 for type and user name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Log error model table
    /// </summary>
    public class LogError
    {
        [MaxLength(100, ErrorMessage="MAX_LENGTH:{1}")]
        public string Browser { get; set; }

        public string Detail { get; set; }

        [MaxLength(100, ErrorMessage="MAX_LENGTH:{1}")]
        public string Hostname { get; set; }

        public int ID { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public DateTime Moment { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Type { get; set; }

        [MaxLength(250, ErrorMessage="MAX_LENGTH:{1}")]
        public string URL { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Username { get; set; }
    }
}
