/*
 * Records that a user bookmarked an entity and when it last changed.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Bookmark
    {
        public int ID { get; set; }

        /// <summary>
        /// EntityId and EntityType are both required, so a bookmark cannot point at nothing; a
        /// 37-character id fails with "MAX_LENGTH:36".
        /// </summary>
        [MaxLength(36, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string EntityId { get; set; }

        [MaxLength(20, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string EntityType { get; set; }

        public int UserId { get; set; }

        public DateTime LastUpdated { get; set; }
    }
}
