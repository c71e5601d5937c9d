/*
 * A named setting value belonging to a user, optionally tied to a database.
 */
using Dorlavex.Identity;
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Dorlavex.Models.API
{
    public class ApiUserSetting
    {
        public int? DatabaseID { get; set; }

        public int ID { get; set; }

        public DateTime ModifiedOn { get; set; }

        [
           Required(ErrorMessage = "REQUIRED_PROPERTY"),
           MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")
        ]
        public string Name { get; set; }

        /// <summary>
        /// Range rejects 0 and negatives. For example, 0 fails with "MUST_BE_BETWEEN:1:2147483647".
        /// The value is then mapped through the UserId converter.
        /// </summary>
        [
           Required(ErrorMessage = "REQUIRED_PROPERTY"),
           Range(1, Int32.MaxValue, ErrorMessage = "MUST_BE_BETWEEN:{1}:{2}")
        ]
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int UserID { get; set; }

        public string Value { get; set; }
    }
}
