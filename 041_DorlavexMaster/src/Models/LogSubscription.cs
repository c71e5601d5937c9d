/*
 * Log entry for a subscription send: subscription ID, dashboard or favourite, database, recipient
 * email, export type, attachment size, any error, and whether it was sent. ExportType and Username
 * are required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Logging subscription table
    /// </summary>
    public class LogSubscription
    {
        public int AttachmentSize { get; set; }

        public string Database { get; set; }

        public string Email { get; set; }

        public string Error { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(100, ErrorMessage="MAX_LENGTH:{1}")]
        public string ExportType { get; set; }

        public string Dashboard { get; set; }

        public string Favourite { get; set; }

        public bool HasSent { get; set; }

        public int ID { get; set; }

        public DateTime Moment { get; set; }

        public int SubscribeID { get; set; }
        
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public string Username { get; set; }
    }
}
