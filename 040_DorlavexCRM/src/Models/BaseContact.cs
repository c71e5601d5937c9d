/*
 * Abstract base for contact-like records, holding a name, a street address block and a mail
 * address block, phone, email and web fields, owner and audit IDs, active and deleted flags, and
 * custom field values. Lead derives from it and Contact derives from Lead, so every property here
 * reaches both. Only Name is marked required. Each other string is optional but capped at 320
 * characters, and a null string passes MaxLength.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    public abstract class BaseContact : ICustomisable
    {
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string City { get; set; }

        public int? ContactMethodID { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Country { get; set; }

        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int CreatedByID { get; set; }

        public DateTime CreatedOn { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Email { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Fax { get; set; }

        public int ID { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string MailCity { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string MailCountry { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string MailPostcode { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string MailState { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string MailStreet { get; set; }

        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }

        public DateTime ModifiedOn { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        /// <summary>
        /// OwnerID may be null, hence the nullable converter, unlike the non-nullable creator and
        /// modifier IDs.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? OwnerID { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Phone { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Postcode { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string State { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Street { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Website { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so values can be added to a new instance at once; it is
        /// null only if set to null. Each int key maps to a list of values of any type.
        /// </summary>
        public Dictionary<int, IList<object>> CustomFieldValues { get; set; } = new Dictionary<int, IList<object>>();
    }
}
