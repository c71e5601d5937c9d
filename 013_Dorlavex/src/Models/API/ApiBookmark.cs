/*
 * Carries a bookmark that points at an entity by string ID and type, with length limits whose
 * error messages include the limit.
 */
using Dorlavex.Master.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using Dorlavex.Identity;

namespace Dorlavex.Models.API
{
    public class ApiBookmark
    {
        public int? ID { get; set; }

        /// <summary>
        /// MaxLengthAttribute fills {1} with its length, so an over-long EntityId reports
        /// "MAX_LENGTH:36".
        /// </summary>
        [Required]
        [MaxLength(36, ErrorMessage = "MAX_LENGTH:{1}")]
        public string EntityId { get; set; }

        [Required]
        [MaxLength(20, ErrorMessage = "MAX_LENGTH:{1}")]
        public string EntityType { get; set; }

        public DateTime? LastUpdated { get; set; }
    }
}
