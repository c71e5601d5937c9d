/*
 * Campaign record with a required name of up to 320 characters, an optional owner, audit IDs and
 * times, and custom field values. It implements ICustomisable like BaseContact and shares the same
 * CreatedByID, ModifiedByID, OwnerID and CustomFieldValues shapes and converters, but it does not
 * derive from BaseContact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    public class Campaign : ICustomisable
    {
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int CreatedByID { get; set; }

        public DateTime CreatedOn { get; set; }

        public int ID { get; set; }

        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }

        public DateTime ModifiedOn { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? OwnerID { get; set; }

        public Dictionary<int, IList<object>> CustomFieldValues { get; set; } = new Dictionary<int, IList<object>>();
    }
}
