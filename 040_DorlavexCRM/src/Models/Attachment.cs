/*
 * Describes a file attached to an activity: the raw bytes in Data plus name, extension and audit
 * fields. A validator checks the DataAnnotations attributes, and Newtonsoft routes both user ID
 * properties through GlobalIdentifierConverter<UserId>.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    public class Attachment
    {
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int ActivityID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int CreatedByID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Data carries no validation attribute, so null or an empty array passes.
        /// </summary>
        public byte[] Data { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Extension { get; set; }

        /// <summary>
        /// MaxLength fills {1} with the limit, so a 321-character FileName fails with
        /// MAX_LENGTH:320. Required also rejects empty or whitespace-only strings.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string FileName { get; set; }

        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime ModifiedOn { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
