/*
 * Links one attendee to an activity by ActivityID. The person can be given by ContactID, by UserID
 * or by free Email and Name text, and only ActivityID is marked required.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    public class Attendee
    {
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int ActivityID { get; set; }

        public int? ContactID { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Email { get; set; }

        public int ID { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        /// <summary>
        /// UserID may be null, so it uses the nullable converter variant.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? UserID { get; set; }
    }
}
