/*
 * Holds a presentation's owner, name, description and last change, with data-annotation rules that
 * validation reads.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Presentation
    {
        public int ID { get; set; }
        /// <summary>
        /// Json.NET reads and writes this and ModifiedByID through
        /// GlobalIdentifierConverter&lt;UserId&gt;.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int OwnerID { get; set; }
        /// <summary>
        /// MaxLength fills {1} with its limit, so an over-long Name reports MAX_LENGTH:50.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
        public string Description { get; set; }
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime ModifiedOn { get; set; }
    }
}
