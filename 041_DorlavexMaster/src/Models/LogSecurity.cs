/*
 * Security log entry with level, type and detail text, and a nullable moment whose Required check
 * rejects a null value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Security logging table item
    /// </summary>
    public class LogSecurity
    {      
        public string Detail { get; set; }

        public int ID { get; set; }

        public string Level { get; set; }
        
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public DateTime? Moment { get; set; }

        public string Type { get; set; }
    }
}
