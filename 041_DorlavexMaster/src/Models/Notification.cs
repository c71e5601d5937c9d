/*
 * Notification event with a required event type, an optional entity given as a type and nullable
 * ID, unlimited detail text and a moment.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Notification table
    /// </summary>
    public class Notification
    {
        public string Detail { get; set; }

        /// <summary>
        /// Nullable, so an event need not refer to a specific entity.
        /// </summary>
        public int? EntityID { get; set; }
        
        [MaxLength(100, ErrorMessage="MAX_LENGTH:{1}")]
        public string EntityType { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(100, ErrorMessage="MAX_LENGTH:{1}")]
        public string EventType { get; set; }

        public int ID { get; set; }

        public DateTime Moment { get; set; }
    }
}
