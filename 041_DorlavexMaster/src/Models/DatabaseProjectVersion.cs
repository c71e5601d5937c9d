/*
 * Plain record of one numbered project version of a database, holding its change logs, who
 * modified it and when, and a comment; two fields carry validation attributes.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Identity;

namespace Dorlavex.Master.Models
{
    public class DatabaseProjectVersion
    {
        public string ChangeLogs { get; set; }
        public int DatabaseID { get; set; }
        public int ID { get; set; }
        public bool IsNew { get; set; }
        public System.DateTime ModifiedOn { get; set; }
        
        [MaxLength(270, ErrorMessage = "MAX_LENGTH:{1}")]
        public string ModifiedBy { get; set; }
        
        public int Number { get; set; }
        
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Project { get; set; }

        /// <summary>
        /// In JSON the integer user id passes through the nullable global-identifier converter for
        /// UserId.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? UserID { get; set; }

        public string Comment { get; set; }
    }
}
