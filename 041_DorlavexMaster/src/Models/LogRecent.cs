/*
 * Tracks a user's count of opens and last-opened time for an entity, with a title of up to 250
 * characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// LogRecent table
    /// </summary>
    public class LogRecent
    {
        public int Count { get; set; }

        /// <summary>
        /// EntityID alone is ambiguous; it is paired with EntityType to identify the entity.
        /// </summary>
        public int EntityID { get; set; }
            
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string EntityType { get; set; }

        public int ID { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public DateTime LastOpened { get; set; }
        
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(250, ErrorMessage="MAX_LENGTH:{1}")]
        public string Title { get; set; }

        public int UserID { get; set; }
    }
}
